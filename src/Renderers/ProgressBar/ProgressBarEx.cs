/*
 * Adds a bindable BarColor to the Forms progress bar, defaulting to Color.Accent and binding
 * two-way; this class never applies it itself.
 */
using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.ProgressBar {
	public class ProgressBarEx : Xamarin.Forms.ProgressBar {
		public static readonly BindableProperty BarColorProperty = 
			BindableProperty.Create(nameof(BarColor),
									typeof(Color),
									typeof(ProgressBarEx),
									Color.Accent, BindingMode.TwoWay);

		public Color BarColor {
			get { return  (Color)GetValue(BarColorProperty); }
			set { SetValue(BarColorProperty, value); }
		}
	}
}
