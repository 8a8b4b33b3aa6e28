/*
 * Builds a list row whose icon, name and status views take their values by property name from the
 * cell's ConversionItem, so the item's properties drive the row rather than code setting them. The
 * finished row is kept in a protected field that subclasses change once this constructor has run.
 */
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.Renderers.View;
using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.ListView.Cells {
	/// <summary>
	/// A ConversionItem row: its icon, its name, and its status icon in the status colour.
	/// </summary>
	public class PurchasedView : ViewCell {
		/// <summary>
		/// AvailableView inserts its price at index 2 of this row, so the children must stay in the
		/// order icon, name, status for the price to land between the name and the status icon.
		/// </summary>
		protected readonly StackLayout Row;

		public PurchasedView() {
			var icon = new IconView { Foreground = ColorEx.Primary, WidthRequest = 30, HeightRequest = 30, VerticalOptions = LayoutOptions.Center };
			icon.SetBinding(IconView.SourceProperty, nameof(ConversionItem.Icon));

			var name = new Label { TextColor = Color.Black, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
			name.SetBinding(Label.TextProperty, nameof(ConversionItem.Name));

			var status = new IconView { WidthRequest = 25, HeightRequest = 25, VerticalOptions = LayoutOptions.Center };
			status.SetBinding(IconView.SourceProperty, nameof(ConversionItem.StatusIcon));
			status.SetBinding(IconView.ForegroundProperty, nameof(ConversionItem.StatusColor));

			Row = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(20, 10),
				Spacing = 20,
				HeightRequest = 41,
				Children = { icon, name, status }
			};
			View = Row;
		}
	}
}
