// Stand-in for the Google Mobile Ads plugin: an interstitial loads at once, and showing it is logged.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("Ads: initialized " + appId);
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The device id is dropped, unlike the plugin, whose built request marks that device
            /// as a test device.
            /// </summary>
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Debug.Log("Ads: interstitial " + adUnitId + " shown");
            loaded = false;
        }
    }
}
