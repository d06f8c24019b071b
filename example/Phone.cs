// The phone: a stand-in for the host a phone's platform gives the app (see README). It creates the real App,
// runs all of the app's code on one UI thread, prints the visible page as text after each burst of work,
// and does the user's touches, typed as lines, through the Xamarin.Forms stand-in's own members.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.AppCenter.Push;
using Plugin.LocalNotifications;
using Plugin.Share;
using Xamarin.Forms;

namespace BelveNo.Phone
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone(Console.Out);
            string line;
            // Each line is trimmed before Do gets it. The loop stops at end of input or at a line
            // that trims to "quit", so a blank line still reaches Do and gets the help text.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                phone.Do(line.Trim());
        }
    }

    public class Phone
    {
        /// <summary>
        /// The size that Show and Render lay every page out to.
        /// </summary>
        const double ScreenWidth = 360, ScreenHeight = 640;

        readonly UiThread ui = new UiThread();
        readonly TextWriter output;
        /// <summary>
        /// Collects what the app asked of the phone (alerts, opened links, shares, notifications)
        /// between screens. Settle prints it under the next screen and then clears it.
        /// </summary>
        readonly StringBuilder events = new StringBuilder();
        /// <summary>
        /// The touches on the last rendered screen, in screen order, each paired with the texts
        /// shown for it. Render clears and refills this, so tap can only reach what the last print
        /// showed.
        /// </summary>
        readonly List<KeyValuePair<string[], Action>> targets = new List<KeyValuePair<string[], Action>>();
        /// <summary>
        /// For each list, the items source it last rendered with, and the items of that source
        /// already sent Appear.
        /// </summary>
        readonly Dictionary<ListView, KeyValuePair<object, HashSet<object>>> appeared = new Dictionary<ListView, KeyValuePair<object, HashSet<object>>>();
        readonly App app;

        public Phone(TextWriter output)
        {
            this.output = output;
            // Set before the App exists, so continuations of the app's awaits are posted to this
            // queue rather than run on the thread pool.
            SynchronizationContext.SetSynchronizationContext(ui);
            // These handlers are added before the App is built, so nothing it raises while
            // constructing or starting is lost.
            Page.AlertDisplayed += (title, message, cancel) => events.AppendLine($"ALERT {title}: {message} [{cancel}]");
            Device.UriOpened += uri => events.AppendLine("OPENED " + uri);
            CrossShare.Shared += (message, options) => events.AppendLine($"SHARED {message.Title} | {message.Text} | {message.Url}");
            CrossLocalNotifications.Shown += (title, body, id) => events.AppendLine($"NOTIFICATION {id}: {title}: {body}");
            CrossLocalNotifications.Cancelled += id => events.AppendLine($"NOTIFICATION {id} removed");
            app = new App();
            // A page set in App's constructor raises MainPageChanged before this handler exists,
            // so the explicit Show below covers it. Later changes are laid out and sent Appearing
            // through the handler.
            Application.MainPageChanged += Show;
            app.SendStart();
            Show(app.MainPage);
            // The first screen is printed before any queued work runs; Settle prints it again once
            // that work is done.
            output.WriteLine(Render());
            Settle();
        }

        /// <summary>
        /// Null when the main page is not a MasterDetailPage. search, explicit and menu use it
        /// directly, while back checks it first.
        /// </summary>
        MasterDetailPage Menu => app.MainPage as MasterDetailPage;

        // Does one typed line, then prints the screen once the app's work is done.
        public void Do(string line)
        {
            output.WriteLine("> " + line);
            // The verb is the text up to the first space and rest is the trimmed remainder. "tap
            // Buy now" gives verb "tap" and rest "Buy now", and a line with no space gives an
            // empty rest.
            var verb = line.Split(' ')[0];
            var rest = line.Substring(verb.Length).Trim();
            switch (verb)
            {
                case "tap":
                    // A case-insensitive exact match on any shown text is tried first, and only if
                    // none exists a substring match; each pass takes the first target in screen
                    // order. With rows "Albums" and "New albums", "tap albums" picks "Albums"
                    // while "tap new" picks "New albums". An empty rest is contained in every
                    // text, so the substring pass takes the first target that has any text.
                    var target = targets.FirstOrDefault(t => t.Key.Any(text => string.Equals(text, rest, StringComparison.OrdinalIgnoreCase))).Value
                        ?? targets.FirstOrDefault(t => t.Key.Any(text => text.IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0)).Value;
                    if (target == null)
                    {
                        // Returns before Settle, so no queued work runs and no screen is printed.
                        output.WriteLine($"Nothing on the screen shows \"{rest}\".\n");
                        return;
                    }
                    target();
                    break;
                case "search":
                    // Finds the first SearchBar in the menu page's content, in Views order.
                    // Setting Text and then pressing search imitates typing a term and pressing
                    // the search key.
                    var searchBar = Views(((ContentPage)Menu.Master).Content).OfType<SearchBar>().First();
                    searchBar.Text = rest;
                    searchBar.PressSearch();
                    break;
                case "explicit":
                    var toggle = Views(((ContentPage)Menu.Master).Content).OfType<Switch>().First();
                    // Flips the first Switch in the menu page, whatever its current state.
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case "menu":
                    Menu.IsPresented = !Menu.IsPresented;
                    break;
                case "swipe":
                    // Moves one page forward on a visible carousel. On its last page, or when the
                    // visible page is not a carousel, nothing changes.
                    if (Visible(app.MainPage) is CarouselPage carousel && carousel.Children.Last() != carousel.CurrentPage)
                        carousel.CurrentPage = carousel.Children[carousel.Children.IndexOf(carousel.CurrentPage) + 1];
                    break;
                case "back":
                    // Pops only when the detail stack holds more than its root. The task is not
                    // awaited: the page leaves the stack at once, and the rest runs on the UI
                    // queue during Settle.
                    if (Menu?.Detail is NavigationPage navigation && navigation.StackDepth > 1)
                        navigation.PopAsync();
                    break;
                case "push":
                    // Splits at the first colon, so "Sale: 20% off" gives title "Sale" and message
                    // "20% off". With no colon, colon is -1: Math.Max makes the title empty and
                    // Substring(0) makes the whole text the message.
                    var colon = rest.IndexOf(':');
                    Push.Receive(rest.Substring(0, Math.Max(colon, 0)).Trim(), rest.Substring(colon + 1).Trim());
                    break;
                default:
                    // An unknown verb prints the help and returns without running Settle.
                    output.WriteLine("Type: tap TEXT, search TERM, explicit, menu, swipe, back, push TITLE: MESSAGE, quit.\n");
                    return;
            }
            Settle();
        }

        void Show(Page page)
        {
            page.Layout(ScreenWidth, ScreenHeight);
            page.SendAppearing();
        }

        // Runs the app's work until none is left; the rows a screen shows come into view and may start more.
        void Settle()
        {
            // Runs up to ten bursts. Each burst drains the queue, then renders, and rendering can
            // send Appear to newly shown rows and so queue more work. That is why the idle check
            // comes after Render. Only the last render is printed, followed by the collected
            // events.
            var screen = "";
            for (var burst = 0; burst < 10; burst++)
            {
                ui.RunUntilIdle();
                screen = Render();
                if (ui.IsIdle)
                    break;
            }
            output.WriteLine(screen + events);
            events.Clear();
        }

        /// <summary>
        /// Follows the page actually on screen, recursing through nested containers. An open menu
        /// shows its master, otherwise its detail; a navigation page shows its top page. Tabbed and
        /// carousel pages are returned as they are, and Render picks their current child.
        /// </summary>
        static Page Visible(Page page)
        {
            if (page is MasterDetailPage menu)
                return Visible(menu.IsPresented ? menu.Master : menu.Detail);
            return page is NavigationPage navigation ? Visible(navigation.CurrentPage) : page;
        }

        string Render()
        {
            // Cleared first so every target points into this render only.
            targets.Clear();
            var screen = new StringBuilder();
            var page = Visible(app.MainPage);
            // The child in view of a tabbed or carousel page; null for any other page.
            var current = (page as TabbedPage)?.CurrentPage ?? (page as CarouselPage)?.CurrentPage;
            page.Layout(ScreenWidth, ScreenHeight);
            current?.Layout(ScreenWidth, ScreenHeight);
            if (!string.IsNullOrEmpty(page.Title))
                screen.AppendLine("== " + page.Title + " ==");
            // The container's toolbar items come first, then the current child's, both in the
            // printed line and as targets.
            var toolbar = page.ToolbarItems.Concat(current?.ToolbarItems ?? new List<ToolbarItem>()).ToList();
            if (toolbar.Any())
                screen.AppendLine("Toolbar: " + string.Join(" | ", toolbar.Select(item => item.Text)));
            foreach (var item in toolbar)
                Target(item.Tap, item.Text);
            if (page is TabbedPage tabs)
            {
                screen.AppendLine("Tabs: " + string.Join(" | ", tabs.Children.Select(tab => tab == current ? "[" + tab.Title + "]" : tab.Title)));
                foreach (var tab in tabs.Children)
                    Target(() => tabs.CurrentPage = tab, tab.Title);
            }
            if (page is CarouselPage carousel && current != null)
                screen.AppendLine($"Page {carousel.Children.IndexOf(carousel.CurrentPage) + 1} of {carousel.Children.Count}");
            // Renders the current child's content, or else the page's own; a page that is not a
            // ContentPage adds no views here.
            foreach (var view in Views(((current ?? page) as ContentPage)?.Content))
                RenderView(view, screen);
            return screen.ToString();
        }

        void RenderView(View view, StringBuilder screen)
        {
            switch (view)
            {
                // Whitespace-only labels are skipped. A label with gesture recognizers is shown in
                // angle brackets, and tapping it runs every recognizer on that label.
                case Label label when !string.IsNullOrWhiteSpace(label.Text):
                    var text = label.Text.Replace("\r\n", "\n").Trim();
                    var recognizers = label.GestureRecognizers.ToList();
                    screen.AppendLine(recognizers.Any() ? "<" + text + ">" : text);
                    if (recognizers.Any())
                        Target(() => recognizers.ForEach(r => r.Tap(label)), text);
                    break;
                case Button button:
                    screen.AppendLine("[" + button.Text + "]");
                    Target(button.Tap, button.Text);
                    break;
                case SearchBar searchBar:
                    // Shows the placeholder only when Text is null; an empty Text prints as empty.
                    screen.AppendLine("Search: " + (searchBar.Text ?? searchBar.Placeholder));
                    break;
                case Switch toggle:
                    screen.AppendLine(toggle.IsToggled ? "(on)" : "(off)");
                    break;
                case ActivityIndicator loader when loader.IsRunning:
                    screen.AppendLine("Loading...");
                    break;
                case ListView list when list.ItemsSource != null && list.ItemTemplate != null:
                    // ItemsSource is compared by reference. Assigning a different source object
                    // starts a fresh set, so the rows of the new source appear again.
                    if (!appeared.TryGetValue(list, out var seen) || seen.Key != list.ItemsSource)
                        appeared[list] = seen = new KeyValuePair<object, HashSet<object>>(list.ItemsSource, new HashSet<object>());
                    // The items are copied first, so the loop walks a fixed list even if an Appear
                    // handler changes the source.
                    foreach (var item in list.ItemsSource.Cast<object>().ToList())
                    {
                        var cell = list.CreateCell(item);
                        // A TextCell gives its Text and Detail. Any other cell is treated as a
                        // ViewCell and gives the texts of its visible labels in screen order.
                        // Empty texts are then dropped, so Text "Album" with an empty Detail
                        // prints as "- Album".
                        var texts = cell is TextCell textCell ? new[] { textCell.Text, textCell.Detail } : Views(((ViewCell)cell).View).OfType<Label>().Select(l => l.Text).ToArray();
                        texts = texts.Where(t => !string.IsNullOrEmpty(t)).ToArray();
                        screen.AppendLine("- " + string.Join(" | ", texts));
                        Target(() => list.TapRow(item), texts);
                        // Add is false for an item already seen, so each item gets Appear once per
                        // source, at its first render.
                        if (seen.Value.Add(item))
                            list.Appear(item);
                    }
                    break;
            }
        }

        /// <summary>
        /// Null texts are dropped; a target left with no texts can never match a tap.
        /// </summary>
        void Target(Action touch, params string[] texts) => targets.Add(new KeyValuePair<string[], Action>(texts.Where(t => t != null).ToArray(), touch));

        // A view and the visible views inside it, in screen order; a list's header comes before its rows.
        static IEnumerable<View> Views(View view)
        {
            // A null or invisible view yields nothing, which hides its whole subtree.
            if (view == null || !view.IsVisible)
                yield break;
            // A ListView is yielded after its header's views, so its header is rendered before its
            // rows. Every other view comes before its children.
            if (!(view is ListView))
                yield return view;
            // Children come from a layout's Children, a ScrollView's Content, or a list's Header
            // when that is a View; any other view has none. They are copied before recursing.
            var children = view is Layout<View> layout ? layout.Children : view is ScrollView scroll ? new[] { scroll.Content } : view is ListView list ? new[] { list.Header as View } : new View[0];
            foreach (var child in children.ToList().SelectMany(Views))
                yield return child;
            if (view is ListView)
                yield return view;
        }
    }

    // The phone's UI thread: the app's continuations queue here and run one at a time.
    class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();
        /// <summary>
        /// Counts operations started through OperationStarted and not yet completed. An async void
        /// method started on this context counts until it finishes, which keeps IsIdle false while
        /// it awaits.
        /// </summary>
        int operations;

        /// <summary>
        /// Idle means nothing is queued and no counted operation is still running.
        /// </summary>
        public bool IsIdle => queue.Count == 0 && Volatile.Read(ref operations) == 0;

        public override void Post(SendOrPostCallback work, object state) => queue.Add(new KeyValuePair<SendOrPostCallback, object>(work, state));

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>
        /// Returns itself, so every copy shares this queue and counter.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        public void RunUntilIdle()
        {
            // The 50 ms wait lets work posted from other threads, such as completions of
            // thread-pool tasks, still be picked up. After 30 s it gives up while not idle, and
            // Settle renders and tries again.
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!IsIdle && DateTime.UtcNow < deadline)
            {
                if (queue.TryTake(out var work, 50))
                    work.Key(work.Value);
            }
        }
    }
}
