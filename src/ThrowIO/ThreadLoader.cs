/*
 * Reads the save file under Unity's persistent data path on a background thread and leaves its
 * text in result for the caller to poll through _threadRunning. The flag is set only once the
 * thread begins. A missing file or a read error leaves result null.
 */
using UnityEngine;
using System.IO;
using System.Threading;
using System;
using System.Text;

namespace ThrowIO
{
    public class ThreadLoader
    {
        public string result;
        public bool _threadRunning;
        public Thread _thread;

        public void Load()
        {
            string fileName = Path.Combine(Application.persistentDataPath, "debug_symbols");

            // Kick off a new thread
            _thread = new Thread(() => {
                ThreadedWork(fileName);
            });
            _thread.Start();
        }

        private void ThreadedWork(string path)
        {
            _threadRunning = true;

            try
            {
                if (File.Exists(path))
                {
                    byte[] data = File.ReadAllBytes(path);

                    // The text is still encrypted at this point. PlayerData.LoadLocal decrypts it.
                    result = Encoding.UTF8.GetString(data);
                }
            }
            catch (Exception) 
            {
            }

            _threadRunning = false;
        }
    }
}
