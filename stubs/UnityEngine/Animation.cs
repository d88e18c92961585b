// Stand-in for Unity's UnityEngine.Animation and PlayMode: headless, plays nothing visible; isPlaying holds from Play until Stop.
namespace UnityEngine
{
    public enum PlayMode
    {
        StopAll = 4
    }

    public sealed class Animation : Behaviour
    {
        private bool playing;

        public bool isPlaying
        {
            get { return playing; }
        }

        public bool Play()
        {
            playing = true;
            return true;
        }

        public bool Play(string animation)
        {
            return Play();
        }

        public bool Play(string animation, PlayMode mode)
        {
            return Play();
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
