// Stand-ins for Telerik's RadListView cell, item style and swipe event types.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public class ListViewTemplateCell : ViewCell
    {
    }

    public class ListViewItemStyle
    {
        public Color BackgroundColor { get; set; }
    }

    public class ItemSwipeStartingEventArgs : EventArgs
    {
        public object Item { get; set; }
    }

    public class ItemSwipeCompletedEventArgs : EventArgs
    {
        public object Item { get; set; }
        public double Offset { get; set; }
    }
}
