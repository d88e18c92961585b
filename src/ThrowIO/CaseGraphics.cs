/*
 * Plays the opening sequence of a case. Idle shows the box again, shrinks the light particles,
 * stops the effect and both sounds, and clears any pending hide. Open starts a 1.5-second timer
 * that Update counts down. While the timer is above 0.5 the light particles stretch. At 0.5 the
 * open effect and the second sound start and the particles collapse. Below 0.4 the box is hidden,
 * and it stays hidden until Idle runs again.
 */
using UnityEngine;

namespace ThrowIO
{
    public class CaseGraphics : MonoBehaviour
    {
        [SerializeField]
        private GameObject box;

        [SerializeField]
        private ParticleSystem openEffect;

        [SerializeField]
        public CaseType caseType;

        [SerializeField]
        private Transform[] lightParticles;

        public void Idle()
        {
            // Clearing the flag here stops a hide that is still pending from disabling the box
            // that was just shown.
            disableBoxRequest = false;
            box.SetActive(true);

            openEffect.Stop();

            foreach (var lp in lightParticles)
            {
                lp.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            }

            audio1.Stop();
            audio2.Stop();
        }

        public void Open()
        {
            // Open does nothing while the open effect is still playing.
            if (!openEffect.isPlaying)
            {
                animationRequest = true;
                animationTimer = 1.5f;

                audio1.Play();
            }
        }

        [SerializeField]
        private AudioSource audio1;

        [SerializeField]
        private AudioSource audio2;

        private bool disableBoxRequest;

        private bool animationRequest;
        private float animationTimer;

        private void Update()
        {
            if (animationRequest || disableBoxRequest)
            {
                animationTimer -= Time.deltaTime;

                if (animationRequest)
                {
                    Vector3 scale = lightParticles[0].localScale;
                    // Worked example: when the timer is 1.5, 1 - (1.5 - 0.5) is 0, so z is 0.2.
                    // When the timer is 0.5, the term is 1, so z is 0.95 and x and y are 0.35.
                    scale.z = 0.2f + (1 - (animationTimer - 0.5f)) * 0.75f;
                    scale.x = scale.y = 0.2f + (1 - (animationTimer - 0.5f)) * 0.15f;

                    foreach (var lp in lightParticles)
                    {
                        lp.localScale = scale;
                    }
                }
                else
                {
                    // After the open effect starts, the particles stay at zero scale until the box
                    // is hidden.
                    foreach (var lp in lightParticles)
                    {
                        lp.localScale = Vector3.zero;
                    }
                }

                if (animationRequest && animationTimer < 0.5f)
                {
                    openEffect.Play();

                    animationRequest = false;
                    disableBoxRequest = true;

                    audio2.Play();
                }

                // animationRequest is already false at this point, because it is cleared when the
                // timer falls below 0.5. Once both flags are false, Update does no more work.
                if (animationTimer < 0.4f)
                {
                    disableBoxRequest = false;
                    box.SetActive(false);
                }
            }
        }
    }
}
