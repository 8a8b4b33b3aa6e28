// Stand-in for Telerik's RadListView: a list of rows made from ItemTemplate for each item of
// ItemsSource. The host raises a swipe on a row and a reorder, which moves the item in the bound
// list when reordering is enabled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    public class RadListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate { get; set; }
        public bool IsItemsReorderEnabled { get; set; }
        public bool IsItemSwipeEnabled { get; set; }
        public ListViewItemStyle ItemStyle { get; set; }
        public ListViewItemStyle SelectedItemStyle { get; set; }
        public ListViewItemStyle PressedItemStyle { get; set; }

        public event EventHandler<ItemSwipeStartingEventArgs> ItemSwipeStarting;
        public event EventHandler<ItemSwipeCompletedEventArgs> ItemSwipeCompleted;

        public IList<object> Items => ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        /// <summary>The row view of an item, built from ItemTemplate and bound to the item.</summary>
        public View CreateRow(object item)
        {
            var cell = (ViewCell)ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return cell.View;
        }

        public void Swipe(object item, double offset)
        {
            if (!IsItemSwipeEnabled)
                return;
            ItemSwipeStarting?.Invoke(this, new ItemSwipeStartingEventArgs { Item = item });
            ItemSwipeCompleted?.Invoke(this, new ItemSwipeCompletedEventArgs { Item = item, Offset = offset });
        }

        /// <summary>Puts a swiped row back; rows here are drawn anew each time, so nothing stays swiped.</summary>
        public void EndItemSwipe()
        {
        }

        public void Reorder(int from, int to)
        {
            if (!IsItemsReorderEnabled || !(ItemsSource is IList list))
                return;
            var item = list[from];
            list.RemoveAt(from);
            list.Insert(to, item);
        }
    }
}
