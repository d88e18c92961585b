/*
 * Names the scenes as constants and loads one asynchronously in a coroutine on this component,
 * then calls the given callback. GetRandomLevel picks evenly among the three level scenes, since
 * the integer Random.Range excludes its upper bound.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScenesLoader : MonoBehaviour {
    public const string First = "First";
    public const string Preload = "Preload";
    public const string Lobby = "Lobby";
    public const string Level1 = "Level1"; 
    public const string Level2 = "Level2";
    public const string Level3 = "Level3";
    
    public static string[] GameLevels = {
        Level1,
        Level2,
        Level3
    };

    public static string GetRandomLevel () {
        return GameLevels[UnityEngine.Random.Range (0, GameLevels.Length)];
    }
    
    public void LoadScene(string name, OnSceneLoaded callback) {
        StartCoroutine(loadScene(name, callback));
    }

    IEnumerator loadScene(string name, OnSceneLoaded callback) {
        AsyncOperation scene = SceneManager.LoadSceneAsync(name);
        // With activation allowed, the yield ends only once the new scene is loaded and active.
        scene.allowSceneActivation = true;
        yield return scene;

        // If the scene change destroys this object, the coroutine stops and the callback never
        // runs.
        callback.Invoke();
    }
}
