using WeltaRa.Zeta.Models;
using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.ListView.Cells {
	/// <summary>
	/// A ConversionItem row that can still be bought: the purchased row with its price before the
	/// status icon.
	/// </summary>
	public class AvailableView : PurchasedView {
		public AvailableView() {
			var price = new Label { TextColor = ColorEx.PrimaryDark, VerticalTextAlignment = TextAlignment.Center };
			price.SetBinding(Label.TextProperty, nameof(ConversionItem.Price));
			Row.Children.Insert(2, price);
		}
	}
}
