/*
 * Forms view that describes an ad slot through bindable AdUnitId and AdSize properties, with
 * AdSize defaulting to Banner. OnAdMobViewLoaded applies the reported size as the view's requested
 * size, then raises AdMobViewLoaded with the same values.
 */
using Xamarin.Forms;
using System.IO;
using WeltaRa.Zeta.Renderers.AdMob;

namespace WeltaRa.Zeta.Renderers.AdMob
{
	public class AdMobView : ContentView
	{
		public static readonly BindableProperty AdUnitIdProperty = BindableProperty.Create ("AdUnitId", typeof(string), typeof(AdMobView), null, BindingMode.OneWay);
		public string AdUnitId
		{
			get { return (string)GetValue(AdUnitIdProperty); }
			set { SetValue(AdUnitIdProperty, value); }
		}

		public static readonly BindableProperty AdSizeProperty = BindableProperty.Create("AdSize", typeof(AdSizeEx), typeof(AdMobView), AdSizeEx.Banner, BindingMode.OneWay);
		public AdSizeEx AdSize
		{
			get { return (AdSizeEx)GetValue(AdSizeProperty); }
			set { SetValue(AdSizeProperty, value); }
		}

		public event AdMobViewLoaded AdMobViewLoaded;
		/// <summary>
		/// The size requests are set before the event fires, so handlers already see the new layout
		/// request.
		/// </summary>
		public void OnAdMobViewLoaded(float width, float heigh)
		{
			WidthRequest = width;
			HeightRequest = heigh;
			AdMobViewLoaded?.Invoke(this, new AdMobViewLoadedEventArgs(width, heigh));
		}
	}
}
