/*
 * Subclasses the Forms ListView to fix row recycling and to add two bindable scroll-bar switches
 * and a long-click event. The class stores the switches but never reads them itself. The event
 * fires only when a caller invokes OnLongClicked with the pressed item.
 */
using Xamarin.Forms;

namespace WeltaRa.Zeta.Renderers.ListView {
	public class ListViewEx : Xamarin.Forms.ListView {

		/// <summary>
		/// RecycleElement reuses cell views while scrolling, so cells must rebind from their
		/// binding context.
		/// </summary>
		public ListViewEx() : base(ListViewCachingStrategy.RecycleElement) {
		
		}

		public static readonly BindableProperty VerticalScrollBarEnabledProperty =
		   BindableProperty.Create("VerticalScrollBarEnabled",
		typeof(bool),
		typeof(ListViewEx),
		true,
		BindingMode.TwoWay);

		public bool VerticalScrollBarEnabled {
			get { return (bool)GetValue(VerticalScrollBarEnabledProperty); }
			set { SetValue(VerticalScrollBarEnabledProperty, value); }
		}

		public static readonly BindableProperty HorizontalScrollBarEnabledProperty =
		   BindableProperty.Create("HorizontalScrollBarEnabled",
		typeof(bool),
		typeof(ListViewEx),
		true,
		BindingMode.TwoWay);

		public bool HorizontalScrollBarEnabled {
			get { return (bool)GetValue(HorizontalScrollBarEnabledProperty); }
			set { SetValue(HorizontalScrollBarEnabledProperty, value); }
		}

		public event ListViewLongClicked ItemLongClicked;

		/// <summary>
		/// Null-conditional invoke makes this a no-op with no subscribers; this list is passed as
		/// sender.
		/// </summary>
		public void OnLongClicked(object item) {
			ItemLongClicked?.Invoke(this, item);
		}
	}
}
