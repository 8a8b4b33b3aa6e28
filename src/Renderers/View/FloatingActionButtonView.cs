/*
 * Holds an image name and three colours as bindable properties and draws nothing itself; its only
 * behaviour is turning a tap into the Clicked event.
 */
using System;
using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.View {
	/// <summary>
	/// A round action button showing ImageName; a tap on it raises Clicked.
	/// </summary>
	public class FloatingActionButtonView : Xamarin.Forms.View {
		public static readonly BindableProperty ImageNameProperty = BindableProperty.Create(nameof(ImageName), typeof(string), typeof(FloatingActionButtonView), default(string));

		public string ImageName {
			get { return (string)GetValue(ImageNameProperty); }
			set { SetValue(ImageNameProperty, value); }
		}

		/// <summary>
		/// All three colours default to Color.Accent, so a button that sets only ColorNormal gets
		/// accent pressed and ripple colours, not its normal colour.
		/// </summary>
		public static readonly BindableProperty ColorNormalProperty = BindableProperty.Create(nameof(ColorNormal), typeof(Color), typeof(FloatingActionButtonView), Color.Accent);

		public Color ColorNormal {
			get { return (Color)GetValue(ColorNormalProperty); }
			set { SetValue(ColorNormalProperty, value); }
		}

		public static readonly BindableProperty ColorPressedProperty = BindableProperty.Create(nameof(ColorPressed), typeof(Color), typeof(FloatingActionButtonView), Color.Accent);

		public Color ColorPressed {
			get { return (Color)GetValue(ColorPressedProperty); }
			set { SetValue(ColorPressedProperty, value); }
		}

		public static readonly BindableProperty ColorRippleProperty = BindableProperty.Create(nameof(ColorRipple), typeof(Color), typeof(FloatingActionButtonView), Color.Accent);

		public Color ColorRipple {
			get { return (Color)GetValue(ColorRippleProperty); }
			set { SetValue(ColorRippleProperty, value); }
		}

		public event EventHandler Clicked;

		public FloatingActionButtonView() {
			// Clicked?. lets a tap with no subscriber pass without effect; the sender is this view
			// and the arguments are always EventArgs.Empty.
			GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Clicked?.Invoke(this, EventArgs.Empty)) });
		}
	}
}
