/*
 * Shows a store page listing purchased and available in-app products from a CartViewModel that
 * serves as the page's binding context. On the first appearance it loads the products and either
 * sizes each list or shows that list's empty label. Tapping an available item connects to the
 * billing service and tries to buy it. On success it clears the cached purchase state in
 * IAPHelper, reloads the lists and updates the ad and unlimited settings. Any attempt whose
 * purchase call returns, with or without a purchase, is recorded with device details, and the
 * billing connection is closed afterwards.
 */
using System;
using System.Threading.Tasks;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InAppBilling;
using WeltaRa.Zeta.IAP;
using Plugin.DeviceInfo;
using Plugin.Connectivity;

namespace WeltaRa.Zeta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchasePage : ContentPage
    {
        #region Property

        public CartViewModel ViewModel { get; } = new CartViewModel();

        #endregion

        #region Method

        public PurchasePage()
        {
            InitializeComponent();

            BindingContext = ViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The flag is kept on the view model, so showing the page again does not reload it,
            // and only Reload after a purchase refreshes the lists.
            if(ViewModel.IsInitialized)
            {
                return;
            }    

            ViewModel.IsInitialized = true;

            await BindData();
        }

        /// <summary>
        /// Clears the selection so the tapped row does not stay highlighted and can be tapped
        /// again.
        /// </summary>
        private void PurchasedItems_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        private async void AvailableItems_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;

            var item = e.Item as ConversionItem;

            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync();

                if (!connected)
                {
                    await DisplayAlert("Connectivity Error", "Unable to connect to the internet.", "OK");
                    return;
                }

                // If the tapped item is not a ConversionItem, item is null and a null product id
                // is passed on.
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(item?.ProductId, Plugin.InAppBilling.Abstractions.ItemType.InAppPurchase, "payload", new IAPVerify());

                if (purchase == null)
                {
                    await DisplayAlert("Error", "Failed to make the purchase", "OK");
                }
                else
                {
                    // The lists are rebuilt before the settings change, so both happen only when a
                    // purchase object came back.
                    await Reload();

                    if (purchase.ProductId == IAPConstants.RemoveAds)
                    {
                        Helpers.Settings.HasAds = false;
                    }
                    if (purchase.ProductId == IAPConstants.UnlimitedConversion)
                    {
                        Helpers.Settings.IsUnlimited = true;
                    }
                }

                var device = DependencyService.Get<IDevice>();

                // The last argument records whether a purchase was returned, so failed attempts
                // are logged too.
                await ViewModel.InsertPurchase(
                    CrossDeviceInfo.Current.Platform.ToString(),
                    CrossDeviceInfo.Current.Id,
                    CrossDeviceInfo.Current.Model,
                    CrossDeviceInfo.Current.Version,
                    device.PackageName,
                    device.VersionCode.ToString(),
                    item?.ProductId,
                    (purchase != null));
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
            finally
            {
                // Errors from disconnecting are swallowed so they do not replace an alert already
                // shown or leave the async void handler unhandled.
                try
                {
                    await CrossInAppBilling.Current.DisconnectAsync();
                }
                catch  
                {
                    ;
                }
            }            
        }

        private async Task BindData()
        {
            await ViewModel.LoadProducts();

            if(ViewModel.PurchasedProducts.Count > 0)
            {
                lblPurchasedEmtpy.IsVisible = false;
                lvPurchasedItems.IsVisible = true;
                // Each row is given 61 units of height, so 3 purchased products request a height
                // of 183.
                lvPurchasedItems.HeightRequest = ViewModel.PurchasedProducts.Count * 61;
            }
            else
            {
                lblPurchasedEmtpy.IsVisible = true;
                lvPurchasedItems.IsVisible = false;
            }

            if (ViewModel.AvailableProducts.Count > 0)
            {
                lblProductEmpty.IsVisible = false;
                lvAvailableItems.IsVisible = true;
                lvAvailableItems.HeightRequest = ViewModel.AvailableProducts.Count * 61;
            }
            else
            {
                lblProductEmpty.IsVisible = true;
                lvAvailableItems.IsVisible = false;
            }
        }

        private async Task Reload()
        {
            // Cached purchases and both product flags are reset so the following BindData does not
            // rely on them when rebuilding the lists.
            IAPHelper.PurchasedProducts.Clear();

            IAPHelper.UnlimitedConversion = null;

            IAPHelper.RemoveAds = null;

            await BindData();
        }

        #endregion
    }
}
