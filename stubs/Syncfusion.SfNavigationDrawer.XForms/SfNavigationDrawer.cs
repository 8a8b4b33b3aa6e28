// Stand-in for Syncfusion's SfNavigationDrawer: holds the content view and a drawer (header and
// content) that IToggleDrawer opens and closes; the host shows the drawer while it is open.
using Syncfusion.SfNavigationDrawer.XForms;
using Xamarin.Forms;

[assembly: Dependency(typeof(ToggleDrawer))]

namespace Syncfusion.SfNavigationDrawer.XForms
{
    public enum Position { Left, Right, Top, Bottom }

    public enum Transition { SlideOnTop, Push, Reveal }

    public interface IToggleDrawer
    {
        void ToggleDrawer();
    }

    /// <summary>Toggles the drawer built last, the one on the page being shown.</summary>
    public class ToggleDrawer : IToggleDrawer
    {
        void IToggleDrawer.ToggleDrawer()
        {
            var drawer = SfNavigationDrawer.Last;
            if (drawer != null)
                drawer.IsOpen = !drawer.IsOpen;
        }
    }

    public class SfNavigationDrawer : Layout<View>
    {
        internal static SfNavigationDrawer Last;

        View contentView, drawerHeaderView, drawerContentView;

        public SfNavigationDrawer()
        {
            Last = this;
        }

        public Position Position { get; set; }
        public Transition Transition { get; set; }
        public bool EnableSwipeGesture { get; set; }
        public double DrawerHeight { get; set; }
        public double DrawerHeaderHeight { get; set; }
        public double DrawerFooterHeight { get; set; }
        /// <summary>
        /// A plain property here that raises no open or close events and plays no Transition,
        /// unlike the Syncfusion control.
        /// </summary>
        public bool IsOpen { get; set; }

        public View ContentView
        {
            get => contentView;
            set => Replace(ref contentView, value);
        }

        public View DrawerHeaderView
        {
            get => drawerHeaderView;
            set => Replace(ref drawerHeaderView, value);
        }

        public View DrawerContentView
        {
            get => drawerContentView;
            set => Replace(ref drawerContentView, value);
        }

        void Replace(ref View field, View value)
        {
            if (field != null)
                Children.Remove(field);
            field = value;
            if (value != null)
                Children.Add(value);
        }

        /// <summary>
        /// Every child gets the full bounds whatever Position or IsOpen say, unlike the Syncfusion
        /// control, which places the drawer panel.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var child in Children)
                LayoutChildIntoBoundingRegion(child, new Rectangle(x, y, width, height));
        }
    }
}
