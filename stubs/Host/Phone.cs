// The stand-in phone's screen and touch: starts the app, sends Appearing and Disappearing as a
// renderer would, prints the screen as text with a number on everything that takes a command,
// and carries out the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfBusyIndicator.XForms;
using Syncfusion.SfNavigationDrawer.XForms;
using Telerik.XamarinForms.DataControls;
using WeltaRa.Zeta;
using WeltaRa.Zeta.Renderers.AdMob;
using WeltaRa.Zeta.Renderers.View;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public sealed class Phone
    {
        /// <summary>What the phone showed outside the app's pages: toasts, opened URIs, ads, errors.</summary>
        public static readonly List<string> Printed = new List<string>();

        public static bool Echo;

        public static void Print(string line)
        {
            lock (Printed)
                Printed.Add(line);
            if (Echo)
                Console.WriteLine(line);
        }

        /// <summary>What a number on the screen takes.</summary>
        sealed class Target
        {
            public Action Tap;
            public Action<string> Type;
            public RadListView List;
            public int Row;
        }

        public readonly MainLoop Loop = new MainLoop();
        public readonly App App;
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly List<Target> targets = new List<Target>();
        readonly HashSet<Page> tracked = new HashSet<Page>();

        public Phone()
        {
            SynchronizationContext.SetSynchronizationContext(Loop);
            Platform.Init(Loop);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => alerts.Add(args));
            App = new App();
            App.SendStart();
            Track(App.MainPage);
            Appear(App.MainPage);
            Loop.Settle();
        }

        FlyoutPage Main => (FlyoutPage)App.MainPage;

        void Appear(Page page)
        {
            page.SendAppearing();
            if (page is FlyoutPage flyout)
            {
                Appear(flyout.Flyout);
                Appear(flyout.Detail);
            }
        }

        /// <summary>Sends Appearing and Disappearing as tabs, Detail and the navigation stack change.</summary>
        void Track(Page page)
        {
            if (page == null || !tracked.Add(page))
                return;
            page.IsPlatformEnabled = true;
            switch (page)
            {
                case FlyoutPage flyout:
                    Track(flyout.Flyout);
                    Track(flyout.Detail);
                    flyout.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(FlyoutPage.Detail)) flyout.Detail?.SendDisappearing(); };
                    flyout.PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName != nameof(FlyoutPage.Detail)) return;
                        Track(flyout.Detail);
                        flyout.Detail.SendAppearing();
                    };
                    break;
                case NavigationPage navigation:
                    foreach (var child in navigation.Pages)
                        Track(child);
                    navigation.Pushed += (s, e) =>
                    {
                        navigation.Navigation.NavigationStack.Reverse().Skip(1).FirstOrDefault()?.SendDisappearing();
                        Track(e.Page);
                        e.Page.SendAppearing();
                    };
                    navigation.Popped += (s, e) =>
                    {
                        e.Page.SendDisappearing();
                        navigation.CurrentPage.SendAppearing();
                    };
                    break;
                case TabbedPage tabs:
                    foreach (var child in tabs.Children)
                        Track(child);
                    tabs.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(TabbedPage.CurrentPage)) tabs.CurrentPage?.SendDisappearing(); };
                    tabs.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(TabbedPage.CurrentPage)) tabs.CurrentPage?.SendAppearing(); };
                    break;
            }
        }

        int Number(Target target)
        {
            targets.Add(target);
            return targets.Count;
        }

        /// <summary>The screen as text: a pending alert, else the top popup, else the page.</summary>
        public string Screen()
        {
            targets.Clear();
            var lines = new List<string>();
            if (alerts.Count > 0)
            {
                var alert = alerts[0];
                lines.Add($"== {alert.Title} ==");
                lines.Add(alert.Message);
                var buttons = new List<string>();
                if (alert.Accept != null)
                    buttons.Add($"[{Number(new Target { Tap = () => Answer(true) })}] ({alert.Accept})");
                if (alert.Cancel != null)
                    buttons.Add($"[{Number(new Target { Tap = () => Answer(false) })}] ({alert.Cancel})");
                lines.Add(string.Join(" ", buttons));
            }
            else if (PopupNavigation.PopupStack.Count > 0)
            {
                // Only the top popup is printed; the page under it is left out, though on a phone
                // a popup lies over the page, which can stay visible behind it.
                var popup = PopupNavigation.PopupStack.Last();
                Track(popup);
                lines.Add("== popup ==");
                Render(popup.Content, lines);
            }
            else if (Main.IsPresented)
            {
                lines.Add("== menu ==");
                Render(((ContentPage)Main.Flyout).Content, lines);
            }
            else
            {
                var navigation = (NavigationPage)Main.Detail;
                var page = navigation.CurrentPage;
                lines.Add($"== {page.Title} ==");
                if (page is TabbedPage tabs)
                {
                    lines.Add("Tabs: " + string.Join(" ", tabs.Children.Select(tab =>
                        $"[{Number(new Target { Tap = () => tabs.CurrentPage = tab })}] {tab.Title}{(tab == tabs.CurrentPage ? "*" : "")}")));
                    page = tabs.CurrentPage;
                }
                var toolbar = new ToolbarTracker { Target = navigation }.ToolbarItems.ToList();
                if (toolbar.Count > 0)
                    lines.Add("Toolbar: " + string.Join(" ", toolbar.Select(item =>
                        $"[{Number(new Target { Tap = () => ((IMenuItemController)item).Activate() })}] {item.Text}")));
                Render(((ContentPage)page).Content, lines);
            }
            return string.Join(Environment.NewLine, lines.Where(line => !string.IsNullOrWhiteSpace(line)));
        }

        void Answer(bool result)
        {
            var alert = alerts[0];
            alerts.RemoveAt(0);
            alert.SetResult(result);
        }

        void Render(Element element, List<string> lines)
        {
            if (element is VisualElement visual)
            {
                if (!visual.IsVisible)
                    return;
                visual.IsPlatformEnabled = true;
            }
            switch (element)
            {
                case AdMobView banner:
                    lines.Add($"[banner {banner.AdUnitId}]");
                    return;
                case Label label:
                    lines.Add(label.FormattedText?.ToString() ?? label.Text);
                    return;
                case Entry entry:
                    // Typing sets the whole text at once, so TextChanged fires once per command,
                    // where typing on a phone changes the text a character at a time.
                    lines.Add($"[{Number(new Target { Type = text => entry.Text = text })}] entry: {entry.Text}");
                    return;
                case Button button:
                    // SendClicked raises only Clicked and the button's command; a phone's renderer
                    // also sends Pressed and Released around a touch.
                    lines.Add($"[{Number(new Target { Tap = () => ((IButtonController)button).SendClicked() })}] ({button.Text})");
                    return;
                case Image image:
                    // Only a FileImageSource's file name is shown; any other source prints as
                    // "<>", where a phone would load and draw it.
                    lines.Add($"<{(image.Source as FileImageSource)?.File}>");
                    return;
                case IconView icon:
                    lines.Add(Tappable(icon, $"<{icon.Source}>"));
                    return;
                case FloatingActionButtonView fab:
                    lines.Add(Tappable(fab, $"<{fab.ImageName}>"));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        lines.Add("(busy)");
                    return;
                case SfBusyIndicator _:
                    lines.Add("(busy)");
                    return;
                case ProgressBar bar:
                    // Progress is drawn in tenths, cut down: 0.45 gives 4 '#' and 6 '.', where a
                    // phone draws the bar continuously.
                    lines.Add($"[{new string('#', (int)(bar.Progress * 10)).PadRight(10, '.')}]");
                    return;
                case Xamarin.Forms.ListView list:
                    RenderList(list, lines);
                    return;
                case RadListView radList:
                    var items = radList.Items;
                    for (var i = 0; i < items.Count; i++)
                        lines.Add($"[{Number(new Target { List = radList, Row = i })}] {Line(new[] { radList.CreateRow(items[i]) })}");
                    return;
                case SfNavigationDrawer drawer:
                    Render(drawer.ContentView, lines);
                    if (!drawer.IsOpen)
                        return;
                    lines.Add("-- drawer --");
                    Render(drawer.DrawerHeaderView, lines);
                    Render(drawer.DrawerContentView, lines);
                    return;
                case StackLayout row when row.Orientation == StackOrientation.Horizontal:
                    lines.Add(Line(((IElementController)row).LogicalChildren));
                    return;
                case Layout layout:
                    foreach (var child in ((IElementController)layout).LogicalChildren)
                        Render(child, lines);
                    return;
            }
        }

        string Line(IEnumerable<Element> elements)
        {
            var parts = new List<string>();
            foreach (var element in elements)
                Render(element, parts);
            return string.Join(" ", parts.Where(part => !string.IsNullOrWhiteSpace(part)));
        }

        string Tappable(View view, string text)
        {
            var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            return tap == null ? text : $"[{Number(new Target { Tap = () => tap.SendTapped(view) })}] {text}";
        }

        void RenderList(Xamarin.Forms.ListView list, List<string> lines)
        {
            list.IsPlatformEnabled = true;
            if (list.Header is View header)
                Render(header, lines);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                var number = Number(new Target { Tap = () => list.NotifyRowTapped(index, cell) });
                lines.Add($"[{number}] {(cell is ViewCell viewCell ? Line(new[] { viewCell.View }) : (cell as TextCell)?.Text)}");
            }
        }

        /// <summary>Carries out one command; false for quit.</summary>
        public bool Do(string command)
        {
            var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "tap":
                    Get(words, 1).Tap?.Invoke();
                    break;
                case "type":
                    Get(words, 1).Type?.Invoke(words.Length > 2 ? words[2] : "");
                    break;
                case "swipe":
                    var row = Get(words, 1);
                    row.List?.Swipe(row.List.Items[row.Row], double.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "move":
                    var from = Get(words, 1);
                    var to = Get(words, 2);
                    if (from.List != null && from.List == to.List)
                        from.List.Reorder(from.Row, to.Row);
                    break;
                case "menu":
                    Main.IsPresented = true;
                    break;
                case "back":
                    Back();
                    break;
                case "wait":
                    Loop.RunFor(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                    break;
                default:
                    throw new ArgumentException($"unknown command: {words[0]}");
            }
            Loop.Settle();
            return true;
        }

        Target Get(string[] words, int index)
        {
            if (words.Length <= index || !int.TryParse(words[index], out var number) || number < 1 || number > targets.Count)
                throw new ArgumentException("no such number on the screen");
            return targets[number - 1];
        }

        /// <summary>
        /// With nothing left to close, back does nothing here, where Android's back button on the
        /// first page would leave the app's activity.
        /// </summary>
        void Back()
        {
            if (alerts.Count > 0)
                Answer(false);
            else if (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync();
            else if (Main.IsPresented)
                Main.IsPresented = false;
            else if (Main.Detail.Navigation.NavigationStack.Count > 1)
                Main.Detail.Navigation.PopAsync();
        }
    }
}
