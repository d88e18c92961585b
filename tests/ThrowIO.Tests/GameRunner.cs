using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ThrowIO.Tests
{
    // Starts the game as the host does (scene First, frames of 1/60 s) and presses its buttons.
    public static class GameRunner
    {
        public const float Frame = 1f / 60f;

        public static string NewSaveFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "throwio-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Boots from the First scene into the lobby; the save folder is kept between boots.</summary>
        public static string Boot(string saveFolder = null, Action beforeStart = null)
        {
            saveFolder = saveFolder ?? NewSaveFolder();
            Engine.Reset(AppDomain.CurrentDomain.BaseDirectory, saveFolder);
            ResetGameStatics();
            beforeStart?.Invoke();
            Engine.LoadScene("First");
            Assert.True(RunUntil(() => Core.UI != null && Core.UI.state == UIState.Lobby, 30f), "the boot never reached the lobby: " + string.Join("\n", Engine.Errors));
            return saveFolder;
        }

        /// <summary>Each boot stands for a new launch of the app, so the game's static state starts afresh.</summary>
        private static void ResetGameStatics()
        {
            foreach (var type in typeof(Core).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters) continue;
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsLiteral && !field.IsInitOnly)
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                type.TypeInitializer?.Invoke(null, null);
            }
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds; t += Frame) Engine.Step(Frame);
        }

        public static bool RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds; t += Frame)
            {
                if (done()) return true;
                Engine.Step(Frame);
            }
            return done();
        }

        private static T Control<T>(string path) where T : Selectable
        {
            var go = Engine.Find(path);
            Assert.True(go != null && go.activeInHierarchy, path + " is not on screen");
            var control = go.GetComponent<T>();
            Assert.True(control.isActiveAndEnabled && control.interactable, path + " is not interactable");
            return control;
        }

        /// <summary>Presses the button, or flips the toggle, at the path, as the host does.</summary>
        public static void Click(string path)
        {
            var toggle = Engine.Find(path)?.GetComponent<Toggle>();
            if (toggle != null) Control<Toggle>(path).isOn = !toggle.isOn;
            else Control<Button>(path).onClick.Invoke();
            Engine.Step(Frame);
        }

        /// <summary>Sets the slider at the path as a drag would, as the host's slide does.</summary>
        public static void Slide(string path, float value)
        {
            Control<Slider>(path).value = value;
            Engine.Step(Frame);
        }

        public static bool Shown(string path) => Engine.Find(path).activeInHierarchy;

        public static string TextAt(string path) => Engine.Find(path).GetComponent<Text>().text;
    }
}
