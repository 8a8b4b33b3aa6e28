/*
 * Gives a ScrollView the same two scroll-bar switches as ListViewEx. Both are bindable booleans
 * that default to true and bind two-way. This class stores them but never acts on them.
 */
using Xamarin.Forms;
using WeltaRa.Zeta.Interfaces;

namespace WeltaRa.Zeta.Renderers.ScrollView {
	public class ScrollViewEx : Xamarin.Forms.ScrollView {
		public static readonly BindableProperty VerticalScrollBarEnabledProperty =
		   BindableProperty.Create("VerticalScrollBarEnabled",
		typeof(bool),
		typeof(ScrollViewEx),
		true,
		BindingMode.TwoWay);

		public bool VerticalScrollBarEnabled {
			get { return (bool)GetValue(VerticalScrollBarEnabledProperty); }
			set { SetValue(VerticalScrollBarEnabledProperty, value); }
		}

		/// <summary>
		/// Registered under a string literal, not nameof, so renaming the property leaves this name
		/// unchanged.
		/// </summary>
		public static readonly BindableProperty HorizontalScrollBarEnabledProperty =
		   BindableProperty.Create("HorizontalScrollBarEnabled",
		typeof(bool),
		typeof(ScrollViewEx),
		true,
		BindingMode.TwoWay);

		public bool HorizontalScrollBarEnabled {
			get { return (bool)GetValue(HorizontalScrollBarEnabledProperty); }
			set { SetValue(HorizontalScrollBarEnabledProperty, value); }
		}
	}
}
