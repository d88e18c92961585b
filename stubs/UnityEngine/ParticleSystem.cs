// Stand-in for Unity's UnityEngine.ParticleSystem: emits nothing visible; isPlaying holds from Play until Stop.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            private float m_Constant;

            public MinMaxCurve(float constant)
            {
                m_Constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // A view onto its system's main settings, as in Unity: setting through a copy changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startRotationZ
            {
                get { return system.startRotationZ; }
                set { system.startRotationZ = value; }
            }

            public MinMaxCurve startSize
            {
                get { return system.startSize; }
                set { system.startSize = value; }
            }
        }

        private bool playing;
        private MinMaxCurve startRotationZ;
        private MinMaxCurve startSize = 1f;

        /// <summary>
        /// Unity's value also turns false by itself once a system that does not loop has finished
        /// and its particles have died.
        /// </summary>
        public bool isPlaying
        {
            get { return playing; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        /// <summary>
        /// The body is empty, so no particle is made, while Unity emits count particles at once.
        /// </summary>
        public void Emit(int count)
        {
        }

        public void Play()
        {
            Play(true);
        }

        // withChildren: the child systems start too.
        public void Play(bool withChildren)
        {
            playing = true;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    child.playing = true;
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    child.playing = false;
                }
            }
        }
    }
}
