/*
 * Holds the ad unit identifier strings as static fields; App.OnStart assigns the interstitial one
 * before loading the ad.
 */
namespace WeltaRa.Zeta
{
    public class AdmobId
    {
        public static string AdsInterstitial = "ca-app-pub-0000000000000000/0000000000"; 
        public static string AdsSmallBannerSelect = "ca-app-pub-0000000000000000/0000000001"; 
        public static string AdsSmallBannerResult = "ca-app-pub-0000000000000000/0000000002"; 
    }
}
