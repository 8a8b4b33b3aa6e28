/*
 * Hosts the app's tabs on a MainViewModel. The first time the page appears, it warns if there is
 * no connection, loads in-app purchase data, and then adds banners to the select and result tabs.
 */
using System;
using WeltaRa.Zeta.IAP;
using WeltaRa.Zeta.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeltaRa.Zeta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : TabbedPage
    {
        protected MainViewModel ViewModel => BindingContext as MainViewModel;

        public StartPage()
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel.IsInitialized) return;

            // The flag is set before any await, so if the page appears again while this work runs,
            // the work does not start a second time.
            ViewModel.IsInitialized = true;

            try
            {
                // The warning does not stop the rest of the setup, and purchase data is still
                // requested.
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                    await DisplayAlert("No Internet Connection", "No Internet connection. Make sure Wi-Fi or cellular data is turned on, then try again", "OK");

                // Banners are added only after purchase data has loaded, and only to tabs 0 and 1
                // when they are of the expected page types.
                await IAPHelper.EnsureDataLoaded();

                (Children[0] as SelectPage)?.AddBanner();
                (Children[1] as ResultPage)?.AddBanner();
            }
            catch (Exception ex)
            {
                // The method is async void, so failures are caught and shown here instead of
                // escaping the handler.
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
