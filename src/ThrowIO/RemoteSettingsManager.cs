/*
 * Holds the raw ads rotation config and raises OnAdsConfigRawChanged on every assignment, so
 * AdsManager rebuilds its tables.
 */
using System;
using UnityEngine;

namespace ThrowIO
{
    public class RemoteSettingsManager : MonoBehaviour
    {
        private string _AdsConfigRaw;
        public string AdsConfigRaw
        {
            get { return _AdsConfigRaw; }
            set
            {
                _AdsConfigRaw = value;
                Debug.Log("Set ads config " + value + " " + Time.time);
                if (OnAdsConfigRawChanged != null)
                {
                    OnAdsConfigRawChanged();
                }
            }
        }

        public event Action OnAdsConfigRawChanged;




        void Awake()
        {
            DontDestroyOnLoad(this);
          // Set through the property, so subscribers already attached are notified; the object
          // also survives scene loads.
          AdsConfigRaw = "2,2,1,1";
        }
    }
}
