/*
 * A plain View that draws nothing itself. It carries an icon's source string, a foreground color
 * and a free-form tag as bindable, two-way properties, and leaves their use to code outside this
 * class.
 */
using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.View {
	public class IconView : Xamarin.Forms.View {
		public static readonly BindableProperty ForegroundProperty = BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), default(Color), BindingMode.TwoWay);

		public Color Foreground {
			get { return (Color)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}

		/// <summary>
		/// Source and Tag both default to null until set or bound.
		/// </summary>
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(IconView), default(string), BindingMode.TwoWay);

		public string Source {
			get { return (string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		public static readonly BindableProperty TagProperty = BindableProperty.Create(nameof(Tag), typeof(string), typeof(IconView), default(string), BindingMode.TwoWay);

		public string Tag {
			get { return (string)GetValue(TagProperty); }
			set { SetValue(TagProperty, value); }
		}
	}
}
