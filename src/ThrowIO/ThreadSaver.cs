using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

namespace ThrowIO
{
    public class ThreadSaver
    {
        public bool _threadRunning;
        // Shared by every saver, so a new saver waits for the last one's write.
        public static Thread _thread;

        /// <summary>
        /// Serializing and encrypting happen on the calling thread. Only the file write runs on the
        /// new thread.
        /// </summary>
        public void Save(PlayerData player)
        {
            string encrypted = StringCipher.Encrypt(JsonConvert.SerializeObject(player, new JsonConverter[] { new ObscuredValueConverter() }), "CIPHER_PASSWORD_PLACEHOLDER");
            // Fixed file name in persistent data. ThreadLoader reads this same path.
            string fileName = Application.persistentDataPath + "/debug_symbols";

            byte[] buffer = Encoding.UTF8.GetBytes(encrypted);

            // The previous write finishes first, so two writes never overlap and the newest lands last.
            if (_thread != null)
            {
                _thread.Join();
            }
            // Kick off a new thread
            _thread = new Thread( () => {
                ThreadedWork(fileName, buffer);
            });
            _thread.Start();
        }

        private void ThreadedWork(string path, byte[] data)
        {
            // The flag is set inside the new thread, so right after Start it can still read false.
            _threadRunning = true;

            try
            {
                // Write errors are logged. The flag is cleared whether the write worked or failed.
                File.WriteAllBytes(path, data);
            }
            catch (Exception e) 
            {
                Debug.LogError("Save failed: " + e.Message);
            }

            _threadRunning = false;
        }
    }
}
