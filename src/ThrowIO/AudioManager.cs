/*
 * Plays the game's music and sound effects from pooled AudioSources built in Init: one looping
 * theme source, four UI sources and ten positioned 3D world sources. UI and world sounds each take
 * the next source in their pool in round-robin order, so once a pool is busy, a new sound can cut
 * off the oldest one. Theme volume is never set directly: SetThemeVolume and the play and pause
 * calls set a target and flags, and Update moves the volume toward that target each frame. Init
 * must run first, because it creates the sources and subscribes to the settings changes that
 * toggle the effect sources.
 */
using System;
using UnityEngine;
using Object = System.Object;

namespace ThrowIO
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// A scale set by the caller and multiplied by maxThemeVolume to give the target; a value
        /// of 1 gives a target of 0.65.
        /// </summary>
        private float themeVolume = 1;
        
        /// <summary>
        /// Upper bound on theme volume; Update clamps to it whatever themeVolume is set to.
        /// </summary>
        private float maxThemeVolume = 0.65f;

        public AudioSource themeSource;
        public AudioSource[] uiSources;

        /// <summary>
        /// An ever-increasing counter; the source used is this value modulo the pool size, so the
        /// fifth UI sound reuses the first source.
        /// </summary>
        public int lastUiSource;

        public AudioSource[] worldSources;

        public int lastWorldSource;

        private bool themeIsPlaying;

        /// <summary>
        /// While true, Update keeps moving the theme volume toward its target; the flag is cleared
        /// once the target is reached.
        /// </summary>
        private bool adjustThemeVol = true;

        private bool inited;

        public void Init()
        {
            GameObject themeGo = new GameObject("theme audio");
            themeGo.transform.SetParent(transform);
            themeSource = themeGo.AddComponent<AudioSource>();
            themeSource.loop = true;

            GameObject uiGo = new GameObject("ui audios");
            uiGo.transform.SetParent(transform);
            uiSources = new AudioSource[4];
            // All four UI sources share one GameObject, since UI sounds need no position.
            uiSources[0] = uiGo.AddComponent<AudioSource>();
            uiSources[1] = uiGo.AddComponent<AudioSource>();
            uiSources[2] = uiGo.AddComponent<AudioSource>();
            uiSources[3] = uiGo.AddComponent<AudioSource>();

            worldSources = new AudioSource[10];
            for (int i = 0; i < worldSources.Length; i++)
            {
                // Each world source gets its own GameObject so it can be moved to its sound's
                // position independently.
                GameObject worldGo = new GameObject("world audio source");
                worldGo.transform.SetParent(transform);
                worldSources[i] = worldGo.AddComponent<AudioSource>();
                // Fully 3D with linear rolloff: full volume within 5 units, fading to silence at
                // 15.
                worldSources[i].rolloffMode = AudioRolloffMode.Linear;
                worldSources[i].minDistance = 5f;
                worldSources[i].maxDistance = 15f;
                worldSources[i].spatialBlend = 1f;
            }

            Core.LocalSettings.onSettingsChanged += onSettingsChanged;

            inited = true;

            // Applies the current sound setting right away instead of waiting for the next change.
            onSettingsChanged();
        }

        /// <summary>
        /// Enables or disables every UI and world source from the Sound setting; the theme source
        /// is left as it is.
        /// </summary>
        private void onSettingsChanged()
        {
            if (uiSources != null)
            {
                foreach (var item in uiSources)
                {
                    if(item != null)
                        item.enabled = Core.LocalSettings.Sound;
                }
            }
            if (worldSources != null)
            {
                foreach (var item in worldSources)
                {
                    if(item != null)
                        item.enabled = Core.LocalSettings.Sound;
                }
            }
        }

        public void PlayLobbyTheme()
        {
            if (Core.GameSettings.Audio.LobbyClips.Length == 0)
                return;

            themeSource.clip = Core.GameSettings.Audio.LobbyClips[UnityEngine.Random.Range(0, Core.GameSettings.Audio.LobbyClips.Length)];
            // A new lobby track restarts the fade toward the full target instead of jumping
            // straight to that volume.
            SetThemeVolume(1);
            themeSource.Play();
            themeIsPlaying = true;
        }

        public void PauseLobbyTheme()
        {
            // Only clears the flag; Update then fades the volume out and pauses the source once it
            // reaches zero.
            themeIsPlaying = false;
        }

        public void SetThemeVolume(float vol)
        {
            themeVolume = vol;
            adjustThemeVol = true;
        }
        
        private void Update()
        {
            if(!inited)
                return;
            
            if (themeIsPlaying)
            {
                // Volume rises at 1 per second and falls at 2 per second. For example, a rise from
                // 0 to 0.65 takes about 0.65 seconds, and a rise that overshoots is pulled back
                // and snapped to the target on a following frame.
                if (adjustThemeVol && themeSource.volume < maxThemeVolume * themeVolume)
                    themeSource.volume += Time.deltaTime * 1;
                else if (adjustThemeVol && themeSource.volume > maxThemeVolume * themeVolume)
                {
                    themeSource.volume -= Time.deltaTime * 2;
                    if (themeSource.volume < maxThemeVolume * themeVolume)
                    {
                        themeSource.volume = maxThemeVolume * themeVolume;
                        adjustThemeVol = false;
                    }
                }
                else
                    adjustThemeVol = false;

                themeSource.volume = Mathf.Clamp(themeSource.volume, 0, maxThemeVolume);
            }
            else
            {
                // Fades out at 0.5 per second, so from 0.65 the source pauses after about 1.3
                // seconds; pausing keeps the clip's playback position.
                if (themeSource.volume > 0)
                    themeSource.volume -= Time.deltaTime * 0.5f;
                else if (themeSource.isPlaying)
                    themeSource.Pause();
            }
        }

        public void PlayUI(UISoundType type)
        {
            // The counter advances before the clip is chosen, so an early return on an empty clip
            // list still uses up a slot.
            var source = uiSources[lastUiSource % uiSources.Length];
            lastUiSource++;

            AudioClip clip   = null;
            AudioClip[] clips = null;

            // A random pitch between 0.9 and 1.1 varies repeated sounds; several cases below reset
            // it to 1 so those clips play unaltered.
            source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            switch (type)
            {
                case UISoundType.Click:
                    clips = Core.GameSettings.Audio.Clicks;
                    if (clips.Length == 0)
                        return;

                    clip = clips[UnityEngine.Random.Range(0, clips.Length)];
                    break;

                case UISoundType.PopupHide:
                    clips = Core.GameSettings.Audio.PopupHide;
                    if (clips.Length == 0)
                        return;

                    clip = clips[UnityEngine.Random.Range(0, clips.Length)];
                    break;

                case UISoundType.PopupShow:
                    clips = Core.GameSettings.Audio.PopupShow;
                    if (clips.Length == 0)
                        return;

                    clip = clips[UnityEngine.Random.Range(0, clips.Length)];
                    break;

                case UISoundType.Upgrade:
                    clip = Core.GameSettings.Audio.Upgrade;
                    break;

                case UISoundType.WeaponChoose:
                    clip = Core.GameSettings.Audio.WeaponChoose;
                    break;

                case UISoundType.Death:
                    clip = Core.GameSettings.Audio.Death;
                    break;

                case UISoundType.Respawn:
                    clip = Core.GameSettings.Audio.Respawn;
                    break;
                
                case UISoundType.Reward:
                    clip = Core.GameSettings.Audio.Reward;
                    source.pitch = 1;
                    break;
                case UISoundType.ClickPlay:
                    clip = Core.GameSettings.Audio.ClickPlay;
                    source.pitch = 1;
                    break;
                case UISoundType.LevelUp:
                    clip = Core.GameSettings.Audio.LevelUp;
                    break;
                case UISoundType.ChestShow:
                    clip = Core.GameSettings.Audio.ChestShow;
                    source.pitch = 1;
                    break;
                
                case UISoundType.ChestOpen:
                    clip = Core.GameSettings.Audio.ChestOpen;
                    source.pitch = 1;
                    break;
                
                case UISoundType.CollectGem:
                    clip = Core.GameSettings.Audio.CollectGem;
                    source.pitch = 1;
                    break;
            }

            source.clip = clip;
            source.Play();
        }

        public void PlayWorldAudio(AudioClip clip, Vector3 position)
        {
            if(clip == null)
                Debug.LogError("Clip is null");
            
            // World sounds use the same round-robin scheme as UI sounds over ten sources, and each
            // source is moved to the given position before it plays.
            var source = worldSources[lastWorldSource % worldSources.Length];
            source.transform.position = position;
            lastWorldSource++;

            source.clip = clip;
            
            source.Play();
        }

        /// <summary>
        /// In PlayUI, each value selects either a random clip from a list or a single clip from the
        /// audio settings.
        /// </summary>
        public enum UISoundType
        {
            Click,
            PopupShow,
            PopupHide,
            Upgrade,
            WeaponChoose,
            Death,
            Respawn,
            Reward,
            ClickPlay,
            LevelUp,
            ChestOpen,
            ChestShow,
            CollectGem,
        }
    }
}
