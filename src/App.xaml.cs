/*
 * Builds the app's root page as a master-detail layout and, on each start, loads an interstitial
 * ad and counts launches. The constructor runs InitializeComponent before SetMainPage, and OnStart
 * sets up the ad only when a platform implementation is registered, then always increments
 * Settings.AppOpenCount.
 */
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.Renderers.AdMob;
using WeltaRa.Zeta.ViewModels;
using WeltaRa.Zeta.Views;
using Xamarin.Forms;

namespace WeltaRa.Zeta
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            SetMainPage();
        }

        protected override void OnStart()
        {
            var interstitial = DependencyService.Get<IAdMobInterstitial>();
            // DependencyService.Get gives null when no platform registered an IAdMobInterstitial,
            // and then the ad step is skipped.
            if (interstitial != null)
            {
                // The unit id is assigned before Load so the request uses the interstitial unit.
                interstitial.AdUnitId = AdmobId.AdsInterstitial;
                interstitial.Load();
            }
            // Counted even when no ad service exists.
            Settings.AppOpenCount += 1;
        }

        /// <summary>
        /// Static and working through Application.Current, so it can rebuild the whole page tree
        /// without an App instance.
        /// </summary>
        public static void SetMainPage()
        {
            var app = Application.Current;

            var mainPage = new MasterDetailPage
            {
                Master = new MasterPage(),
                Detail = new NavigationPage(new StartPage()) { BindingContext = new MainViewModel() }
            };
            app.MainPage = mainPage;
        }
    }
}
