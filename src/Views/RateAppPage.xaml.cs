/*
 * A popup page asking the user to rate the app: Rate turns off the CanShowRateApp setting, opens
 * the platform's store page and closes the popup, while Later only closes it.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeltaRa.Zeta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateAppPage
    {
        public RateAppPage()
        {
            InitializeComponent();
        }

        private async void Rate_OnClicked(object sender, EventArgs e)
        {
            // don't show the rate dialog again
            Helpers.Settings.CanShowRateApp = false;

            // open the app in app store
            var uri = string.Empty;
            // The store link is chosen by Device.RuntimePlatform; only Android and iOS have a case
            // here.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    uri = Constants.AppInfo.AndroidUrl;
                    break;
                case Device.iOS:
                    uri = Constants.AppInfo.iOSUrl;
                    break;
            }

            Device.OpenUri(new Uri(uri));

            // return to sender
            await PopupNavigation.PopAsync();
        }

        /// <summary>
        /// Unlike Rate_OnClicked, this leaves Helpers.Settings.CanShowRateApp unchanged before
        /// popping the popup.
        /// </summary>
        private async void Later_OnClicked(object sender, EventArgs e)
        {
            // return to sender
            await PopupNavigation.PopAsync();
        }          
    }
}
