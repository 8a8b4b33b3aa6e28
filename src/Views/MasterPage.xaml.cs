/*
 * Serves as the menu page of a master-detail layout and binds itself to its own view model. It
 * loads menu items when it appears with an empty list. A tapped item either replaces the parent's
 * detail page after a half-second timer or opens a URL chosen by the runtime platform. The menu is
 * closed afterwards.
 */
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.Renderers.View;
using WeltaRa.Zeta.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeltaRa.Zeta.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MasterPage : ContentPage
	{
		/// <summary>
		/// Created once per page and reused as the binding context.
		/// </summary>
		public MasterViewModel ViewModel { get; } = new MasterViewModel ();

		public MasterPage ()
		{
			InitializeComponent ();
			BindingContext = ViewModel;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			// The count check keeps items from being reloaded each time the page reappears.
			if (ViewModel.MenuItems.Count == 0) {
				ViewModel.LoadMenuItemsCommand.Execute (null);
			}
		}

		void MenuItems_OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			((WeltaRa.Zeta.Renderers.ListView.ListViewEx)sender).SelectedItem = null;

			MasterItemEnum item = ((MasterItem)e.Item).Name;

			switch (item) {
			case MasterItemEnum.Home:
				// Returning false makes the timer callback run only once, 0.5 seconds after the
				// tap.
				Device.StartTimer (TimeSpan.FromSeconds (0.5), () => {
					((MasterDetailPage)Parent).Detail = new NavigationPage (new StartPage ()) { BindingContext = new MainViewModel () };
					return false;
				});
				break;
			case MasterItemEnum.Purchase:
				Device.StartTimer (TimeSpan.FromSeconds (0.5), () => {
					((MasterDetailPage)Parent).Detail = new NavigationPage (new PurchasePage ());
					return false;
				});
				break;
			case MasterItemEnum.Explore:
				String publisherUrl = String.Empty;

				// The URL is picked by the Android or iOS platform name.
				switch (Device.RuntimePlatform) {
				case Device.Android:
					publisherUrl = Constants.AppInfo.AndroidPublisherUrl;
					break;
				case Device.iOS:
					publisherUrl = Constants.AppInfo.iOSPublisherUrl;
					break;
				}

				Device.OpenUri (new Uri (publisherUrl));
				break;
			case MasterItemEnum.Rate:
				String appUrl = String.Empty;

				switch (Device.RuntimePlatform) {
				case Device.Android:
					appUrl = Constants.AppInfo.AndroidUrl;
					break;
				case Device.iOS:
					appUrl = Constants.AppInfo.iOSUrl;
					break;
				}

				Device.OpenUri (new Uri (appUrl));
				break;
			}

			((MasterDetailPage)Parent).IsPresented = false;
		}
	}
}
