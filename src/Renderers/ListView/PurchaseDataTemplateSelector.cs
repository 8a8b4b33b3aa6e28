/*
 * Chooses a row template per ConversionItem: Unlocked items get the purchased cell, and any other
 * status gets the available cell.
 */
using Xamarin.Forms;
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.Renderers.ListView.Cells;

namespace WeltaRa.Zeta.Renderers.ListView {
	public class PurchaseDataTemplateSelector : DataTemplateSelector {
		readonly DataTemplate purchasedView;
		readonly DataTemplate availableView;

		/// <summary>
		/// Built once, so every call hands back one of these two instances.
		/// </summary>
		public PurchaseDataTemplateSelector() {
			purchasedView = new DataTemplate(typeof(PurchasedView));
			availableView = new DataTemplate(typeof(AvailableView));
		}
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
			var conversionItem = item as ConversionItem;

			// Non-ConversionItem or null items get no template.
			if (conversionItem == null) {
				return null;
			}

			return conversionItem.Status == ConversionStatus.Unlocked
				? purchasedView
				: availableView;
		}
	}
}
