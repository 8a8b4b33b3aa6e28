/*
 * Shows a popup offering a one-time purchase as an alternative to waiting two hours after the last
 * conversion, with the time left and the store price. Tapping the button either proceeds at once
 * for users already flagged unlimited, or connects to billing, buys the item, records the attempt
 * through the view model and disconnects. Proceeding means broadcasting the Purchased message and
 * closing the popup.
 */
using System;
using System.Threading.Tasks;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.IAP;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.ViewModels;
using Plugin.DeviceInfo;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using FormsToolkit;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;

namespace WeltaRa.Zeta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPurchase : PopupPage
    {
        protected MainViewModel ViewModel => BindingContext as MainViewModel;
		public ConfirmPurchase()
		{
			InitializeComponent();
            // The remaining wait is two hours minus the time since the last conversion. For
            // example, a conversion 30 minutes ago gives the text "1 hours, 30 minutes".
            var waitTime = TimeSpan.FromHours(2);
            var elapsedTime = DateTime.UtcNow - Settings.LastConverted.ToUniversalTime();
			var remain = waitTime - elapsedTime;

            var dateTimeString = $"{remain.Hours} hours, {remain.Minutes} minutes";

			var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = "Purchase " });
            formattedString.Spans.Add(new Span { Text = "Unlimited Mergin ", FontAttributes = FontAttributes.Bold });
			formattedString.Spans.Add(new Span { Text = "once and have your conversion within seconds" });
			formattedString.Spans.Add(new Span { Text = $"{Environment.NewLine}or{Environment.NewLine}" });
			formattedString.Spans.Add(new Span { Text = $"Wait for: {dateTimeString}" });
            lblText.FormattedText = formattedString;

			// The product's price must already be loaded into IAPHelper before this popup is
			// built.
			btnPurchase.Text = $"Purchase ({IAPHelper.UnlimitedConversion.LocalizedPrice})";
		}

		async void Purchase_OnClicked(object sender, EventArgs e)
		{
			try
			{
				if (Settings.IsUnlimited)
				{
					await StartConvertFile();
				}
				else
				{
					var connected = await CrossInAppBilling.Current.ConnectAsync();
					if (!connected)
					{
						//we are offline or can't connect, don't try to purchase
						await DisplayAlert("Connectivity Error", $"Unable to connect to the internet.", "OK");
						return;
					}
					//make the purchase
					var purchase = await CrossInAppBilling.Current.PurchaseAsync(IAPConstants.UnlimitedConversion,
																				ItemType.InAppPurchase, "payload", new IAPVerify());
					//possibility that a null came through.
					if (purchase == null)
					{
						await DisplayAlert("Error", $"Failed to make the purchase", "OK");
					}
					else
					{
						// The flag is stored before proceeding, so later taps take the first
						// branch without contacting the store.
						Settings.IsUnlimited = true;

						await StartConvertFile();
						await IAPHelper.LoadPurchased();
					}
					// This runs for both outcomes, so failed attempts are recorded too, with the
					// last argument marking success.
					var device = DependencyService.Get<IDevice>();
					await ViewModel.InsertPurchase(CrossDeviceInfo.Current.Platform.ToString(),
												   CrossDeviceInfo.Current.Id, CrossDeviceInfo.Current.Model,
												   CrossDeviceInfo.Current.Version,
												   device.PackageName, device.VersionCode.ToString(),
												   IAPConstants.UnlimitedConversion, purchase != null);
				}
			}
			catch (System.Exception ex)
			{
				await DisplayAlert("Error", $"{ex.Message}", "OK");
			}
			finally
			{
				// Disconnect runs on every path, including the unlimited one that never connected.
				// Its errors are swallowed so they don't escape this async void handler.
				try
				{
					await CrossInAppBilling.Current.DisconnectAsync();
				}
				catch {}
			}
		}

        async Task StartConvertFile()
        {
            // Broadcasts first, then closes this popup with animation.
            MessagingService.Current.SendMessage(Constants.MessageKeys.Purchased);
            await PopupNavigation.PopAsync(true);
        }
	} 
}
