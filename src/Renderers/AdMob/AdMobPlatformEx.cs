/*
 * Declares shared AdMob types: the ad size choices, a delegate signature for ad-view-loaded
 * handlers, and the interface an interstitial ad implementation exposes.
 */
using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.AdMob
{
    public enum AdSizeEx
    {
        Banner,
        Fluid,
        FullBanner,
        LargeBanner,
        Leaderboard,
        MediumRectangle,
        SmartBanner,
        WideSkyscraper
    }

    public delegate void AdMobViewLoaded(object sender, AdMobViewLoadedEventArgs args);

    public interface IAdMobInterstitial
    {
        string AdUnitId { get; set; }
        void Load();
        void Show();
    }
}
