// Stand-in for the Google Mobile Ads plug-in (namespace GoogleMobileAds.Api): there is no ad
// network here, so an interstitial loads a blank ad at once and closes as soon as it is shown.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // Shows nothing but a line saying so; the user closes it at once.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("InterstitialAd: shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
