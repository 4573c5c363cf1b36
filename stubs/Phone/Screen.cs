// Stand-in for the phone's screen and touch (on Android, the Forms renderers and the user's fingers): prints the
// shown page as text once the app is idle, numbers what can be tapped or typed, and plays commands from
// standard input on it. Alerts, action sheets and prompts come through Forms' MessagingCenter signals.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Switch = Xamarin.Forms.Switch;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using GoogleMap = Xamarin.Forms.GoogleMaps.Map;

namespace Phone
{
    public static class Screen
    {
        const int MaxItems = 40;
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(400);
        static readonly object Subscriber = new object();
        static readonly Queue<string> Lines = new Queue<string>();
        static bool _endOfInput;

        class Target
        {
            public Action Tap;
            public Action<string> Type;
            public Action<string> Pick;
        }

        static readonly List<Target> Targets = new List<Target>();
        static readonly List<object> Dialogs = new List<object>();
        static readonly ConditionalWeakTable<VisualElement, object> Watched = new ConditionalWeakTable<VisualElement, object>();
        static readonly ConditionalWeakTable<Element, Dictionary<object, Element>> ItemViews = new ConditionalWeakTable<Element, Dictionary<object, Element>>();
        static readonly ConditionalWeakTable<ItemsView, StrongBox<ScrollToRequestEventArgs>> ScrolledTo = new ConditionalWeakTable<ItemsView, StrongBox<ScrollToRequestEventArgs>>();
        static List<Page> _shown = new List<Page>();
        static bool _asleep;
        static VisualElement _openPicker;
        static GoogleMap _map;
        static readonly List<ItemsView> Lists = new List<ItemsView>();
        static StringBuilder _out;
        static int _indent;

        /// <summary>Pages shown above everything else (the phone's popups), last one on top.</summary>
        public static readonly List<Page> Popups = new List<Page>();

        /// <summary>Commands beyond the screen's own (gps, photo, scan, notify ...): name → handler of the rest of the line.</summary>
        public static readonly Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>();

        /// <summary>The pages shown (appeared and not disappeared): the page under any popups and the popups, each followed down.</summary>
        public static IReadOnlyList<Page> Shown => _shown;

        /// <summary>Raised on the main thread for each page once it has appeared.</summary>
        public static event Action<Page> Appeared;

        /// <summary>Prints a line about something the phone did outside the screen (a vibration, a link opened ...).</summary>
        public static void Note(string text) => Console.WriteLine("* " + text);

        /// <summary>Creates the app on the main thread, starts it and plays standard input on it until quit or end of input.</summary>
        public static void Run(Func<Application> createApp)
        {
            new Thread(ReadInput) { IsBackground = true }.Start();
            Console.Write(Start(createApp));
            while (true)
            {
                MainQueue.RunUntil(TimeSpan.FromDays(1), () => { lock (Lines) return Lines.Count > 0 || _endOfInput; });
                string line;
                lock (Lines)
                    line = Lines.Count > 0 ? Lines.Dequeue() : null;
                if (line == null)
                    return;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                if (line == "quit")
                    return;
                Console.Write(Do(line));
            }
        }

        /// <summary>Creates the app on the calling thread, which becomes the main thread, starts it and gives the first screen.</summary>
        public static string Start(Func<Application> createApp)
        {
            MainQueue.Attach();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (_, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (_, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (_, a) => Dialogs.Add(a));
            HttpWatch.Start();
            Dialogs.Clear();
            Popups.Clear();
            // The app that ran before is closed: its shown pages go away, so their view models stop listening.
            foreach (var page in Enumerable.Reverse(_shown))
                MainQueue.Run(page.SendDisappearing);
            _shown = new List<Page>();
            _asleep = false;
            MainQueue.Run(() =>
            {
                var app = createApp();
                // As Android's platform does for a new MainPage, the modal pages over the old one are dropped.
                app.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        while (app.MainPage.Navigation.ModalStack.Count > 0)
                            app.MainPage.Navigation.PopModalAsync(false);
                };
                app.SendStart();
            });
            return Do(null);
        }

        /// <summary>Plays one command line (none: just look), waits until the app is idle and gives the screen then.</summary>
        public static string Do(string line)
        {
            if (line != null)
                MainQueue.Run(() => Execute(line));
            Settle();
            MainQueue.Run(Print);
            return _out.ToString();
        }

        static void ReadInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                lock (Lines)
                    Lines.Enqueue(line);
                MainQueue.Wake();
            }
            lock (Lines)
                _endOfInput = true;
            MainQueue.Wake();
        }

        /// <summary>
        /// Runs the main thread until the app is idle (no web request open and no work of its own left on the thread pool,
        /// whence it posts back to the main thread), then lets the pages that became visible appear; again while that
        /// changes anything.
        /// </summary>
        static void Settle()
        {
            for (int round = 0; round < 10; round++)
            {
                MainQueue.RunUntil(Quiet, limit: TimeSpan.FromSeconds(30), busy: () => HttpWatch.Active > 0 || PoolBusy());
                bool changed = false;
                MainQueue.Run(() => changed = UpdateShown());
                if (!changed)
                    return;
            }
        }

        static int _poolIdle = int.MaxValue;

        /// <summary>
        /// Work queued or running on the thread pool (Task.Run, database calls, continuations off the main thread). The
        /// calling thread, when it is a pool thread, and the pool threads busy all along (a test host's reader: the
        /// fewest seen busy) are not the app's work.
        /// </summary>
        static bool PoolBusy()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int available, out _);
            int busy = max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
            _poolIdle = Math.Min(_poolIdle, busy);
            return ThreadPool.PendingWorkItemCount > 0 || busy > _poolIdle;
        }

        // ---------- pages ----------

        static Application App => Application.Current;

        static IReadOnlyList<Page> Modals => App.MainPage?.Navigation.ModalStack ?? (IReadOnlyList<Page>)Array.Empty<Page>();

        /// <summary>A page and the pages it contains that are shown, from it down.</summary>
        static List<Page> Follow(Page page)
        {
            var chain = new List<Page>();
            while (page != null)
            {
                chain.Add(page);
                page = page switch
                {
                    FlyoutPage flyout => flyout.IsPresented ? flyout.Flyout : flyout.Detail,
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabbed => tabbed.CurrentPage,
                    CarouselPage carousel => carousel.CurrentPage,
                    _ => null
                };
            }
            return chain;
        }

        /// <summary>What the screen shows: the top popup, else the top modal page, else MainPage, followed down.</summary>
        static List<Page> Chain() => Follow(Popups.LastOrDefault() ?? Modals.LastOrDefault() ?? App.MainPage);

        /// <summary>
        /// Sends Disappearing to pages no longer shown and Appearing to pages newly shown, as the platform does. A popup
        /// is a window over the app, so the page under it stays shown.
        /// </summary>
        static bool UpdateShown()
        {
            var roots = new[] { Modals.LastOrDefault() ?? App.MainPage }.Concat(Popups).Where(p => p != null).ToList();
            // In the background the app shows nothing.
            var visible = _asleep ? new List<Page>() : roots.SelectMany(Follow).ToList();
            foreach (var page in visible.Concat(Modals).Append(App.MainPage).Where(p => p != null))
                page.IsPlatformEnabled = true;
            var screen = new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);
            foreach (var root in roots.Where(r => r.Bounds != screen))
                root.Layout(screen);
            if (visible.SequenceEqual(_shown))
                return false;
            var gone = _shown.Where(p => !visible.Contains(p)).Reverse().ToList();
            var come = visible.Where(p => !_shown.Contains(p)).ToList();
            _shown = visible;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in come)
            {
                page.SendAppearing();
                Appeared?.Invoke(page);
            }
            return true;
        }

        static string PageName(Page page) =>
            page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " " + Quote(page.Title));

        // ---------- printing ----------

        static void Print()
        {
            Targets.Clear();
            _map = null;
            Lists.Clear();
            _out = new StringBuilder();
            _indent = 0;
            var chain = Chain();
            string where = Popups.Count > 0 ? " (popup)" : Modals.Count > 0 ? " (modal)" : "";
            Line("== " + string.Join(" > ", chain.Where(p => !(p is NavigationPage)).Select(PageName)) + where + " ==");
            foreach (var page in chain)
            {
                if (page is FlyoutPage flyout && !flyout.IsPresented)
                    Line(Number(new Target { Tap = () => flyout.IsPresented = true }) + " Menu");
                if (page is TabbedPage tabbed)
                    Line("Tabs: " + string.Join("  ", tabbed.Children.Select(child =>
                        Number(new Target { Tap = () => tabbed.CurrentPage = child }) + " " + Quote(child.Title) + (child == tabbed.CurrentPage ? "*" : ""))));
                if (page is CarouselPage carousel)
                    Line("Pages: " + string.Join("  ", carousel.Children.Select((child, i) =>
                        Number(new Target { Tap = () => carousel.CurrentPage = child }) + " " + (i + 1) + (child == carousel.CurrentPage ? "*" : ""))));
            }
            var shown = chain.Last();
            foreach (var item in shown.ToolbarItems)
                Line(Number(new Target { Tap = () => ((IMenuItemController)item).Activate() }, item.IsEnabled) + " Toolbar " + Quote(item.Text));
            if (shown is ContentPage content)
                Walk(content.Content, false);
            else if (!(shown is IPageContainer<Page>) && !(shown is FlyoutPage))
                foreach (var child in ((IElementController)shown).LogicalChildren)
                    Walk(child, false);
            PrintDialogs();
        }

        static void PrintDialogs()
        {
            _indent = 0;
            if (_openPicker != null)
            {
                Line($"-- {_openPicker.GetType().Name} open --");
                Leaf(_openPicker, null, true);
            }
            switch (Dialogs.FirstOrDefault())
            {
                case AlertArguments alert:
                    Line("-- Alert " + Quote(alert.Title) + " --");
                    if (!string.IsNullOrEmpty(alert.Message))
                        Line(Clean(alert.Message, 400));
                    Line(alert.Accept == null
                        ? "answer: ok " + Quote(alert.Cancel)
                        : "answer: yes " + Quote(alert.Accept) + " | no " + Quote(alert.Cancel));
                    break;
                case ActionSheetArguments sheet:
                    Line("-- Choose " + Quote(sheet.Title) + " --");
                    Line("answer: " + string.Join(" | ", (sheet.Buttons ?? Enumerable.Empty<string>())
                        .Select((b, i) => (i + 1) + " " + Quote(b))
                        .Concat(new[] { sheet.Destruction, sheet.Cancel }.Where(b => b != null).Select(Quote))));
                    break;
                case PromptArguments prompt:
                    Line("-- Prompt " + Quote(prompt.Title) + " --");
                    if (!string.IsNullOrEmpty(prompt.Message))
                        Line(Clean(prompt.Message, 400));
                    Line("answer TEXT (" + Quote(prompt.Accept) + ") | answer with nothing (" + Quote(prompt.Cancel) + ")");
                    break;
            }
        }

        static void Line(string text) => _out.Append(' ', 2 * _indent).AppendLine(text);

        static string Number(Target target, bool enabled = true)
        {
            if (!enabled)
                return "[-]";
            Targets.Add(target);
            return "[" + Targets.Count + "]";
        }

        static string Quote(string text) => "\"" + Clean(text, 120) + "\"";

        /// <summary>One line of text: line breaks shown as " / ", icon-font glyphs (private use area) as ◆, long text cut.</summary>
        static string Clean(string text, int max)
        {
            if (text == null)
                return "";
            text = Regex.Replace(text.Trim(), @"\s*\r?\n\s*", " / ");
            text = Regex.Replace(text, "[\uE000-\uF8FF]", "◆");
            return text.Length > max ? text.Substring(0, max) + "…" : text;
        }

        static string LabelText(Label label) => label.FormattedText != null
            ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
            : label.TextType == TextType.Html && label.Text != null
                ? System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(label.Text, "(?s)<(style|head)[^>]*>.*?</\\1>", ""), "<[^>]*>", " "))
                : label.Text;

        static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            FontImageSource font => Clean(font.Glyph, 10),
            null => "none",
            _ => source.GetType().Name
        };

        static IEnumerable<Element> Children(Element element) => element switch
        {
            ViewCell cell => new[] { cell.View },
            _ => ((IElementController)element).LogicalChildren
        };

        /// <summary>The texts of the visible labels inside, to name a tappable area or an item; without any, its image.</summary>
        static string Summary(Element element)
        {
            var texts = new List<string>();
            string image = null;
            void Collect(Element e)
            {
                if (e == null || (e is VisualElement v && !v.IsVisible) || texts.Count >= 6)
                    return;
                if (e is Label label)
                    texts.Add(LabelText(label));
                else if (e is TextCell textCell)
                    texts.AddRange(new[] { textCell.Text, textCell.Detail });
                else if (e is Image picture && picture.Source is FileImageSource)
                    image ??= Source(picture.Source);
                else if (e is FFImageLoading.Forms.CachedImage cached && cached.Source is FileImageSource)
                    image ??= Source(cached.Source);
                if (!(e is ItemsView) && !(e is ListView))
                    foreach (var child in Children(e))
                        Collect(child);
            }
            Collect(element);
            var text = string.Join(" | ", texts.Select(t => Clean(t, 60)).Where(t => t.Length > 0));
            return text.Length > 0 ? Quote(text) : image != null ? "image " + image : "";
        }

        /// <summary>The type of a tappable area when it is one of the app's own controls, and its texts.</summary>
        static string Name(Element e)
        {
            var type = e.GetType().Assembly == typeof(View).Assembly ? "" : e.GetType().Name;
            var summary = Summary(e);
            return type.Length > 0 && summary.Length > 0 ? type + " " + summary : type + summary;
        }

        /// <summary>Prints an element and what it holds; inside a summarised area (a tappable area or an item) plain labels are left out.</summary>
        static void Walk(Element element, bool summarised)
        {
            if (element == null)
                return;
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
            {
                WatchHidden(element);
                return;
            }
            var view = element as View;
            Watch(view);
            bool enabled = view?.IsEnabled ?? true;
            var tap = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            foreach (var swipe in view?.GestureRecognizers.OfType<SwipeGestureRecognizer>() ?? Enumerable.Empty<SwipeGestureRecognizer>())
            {
                var direction = new[] { SwipeDirection.Left, SwipeDirection.Right, SwipeDirection.Up, SwipeDirection.Down }.First(d => swipe.Direction.HasFlag(d) || swipe.Direction == 0);
                Line(Number(new Target { Tap = () => swipe.SendSwiped(view, direction) }, enabled) + " Swipe " + direction.ToString().ToLowerInvariant());
            }
            if (Leaf(element, tap, !summarised))
                return;
            if (element is SwipeView swipeView)
            {
                Walk(swipeView.Content, summarised);
                foreach (var item in new[] { swipeView.LeftItems, swipeView.RightItems, swipeView.TopItems, swipeView.BottomItems }.SelectMany(i => i))
                    if (item is SwipeItem swipeItem && swipeItem.IsVisible)
                        Line(Number(new Target { Tap = swipeItem.OnInvoked }, swipeItem.IsEnabled) + " SwipeItem " + Quote(swipeItem.Text));
                    else if (item is SwipeItemView itemView && itemView.IsVisible)
                        Line(Number(new Target { Tap = itemView.OnInvoked }, itemView.IsEnabled) + " SwipeItem " + Name(itemView));
                return;
            }
            if (element is ListView list)
            {
                ListItems(list);
                return;
            }
            if (element is ItemsView items)
            {
                Lists.Add(items);
                Items(items);
                return;
            }
            if (element is GoogleMap map)
            {
                _map = map;
                var camera = map.CameraPosition;
                Line($"Map ({map.Pins.Count} pins, {map.Polylines.Count} lines)" + (map.Circles.Count > 0 ? $" {map.Circles.Count} circles" : "") +
                     (camera != null ? $" camera ({camera.Target.Latitude:0.#####}, {camera.Target.Longitude:0.#####})" : ""));
                foreach (var pin in map.Pins.ToList())
                    Line($"  {Number(new Target { Tap = () => map.SendPinClicked(pin) })} Pin {Quote(pin.Label)} ({pin.Position.Latitude:0.#####}, {pin.Position.Longitude:0.#####})");
                return;
            }
            if (element is LayersAppV3.Controls.ArView arView)
            {
                // The camera scene is drawn by the platform; here each object of the scene is a target, a tap on it as the renderer reports one.
                var scene = arView.ArScene;
                Line($"ArView ({scene?.ArObjects.Count ?? 0} objects)");
                foreach (var arObject in scene?.ArObjects.ToList() ?? new List<LayersAppV3.Core.Models.ArObject>())
                    Line($"  {Number(new Target { Tap = () => arView.SendObjectPressed(new LayersAppV3.Core.Models.TriggerTemplateAction { TemplateId = arObject.TemplateId.ToString(), CurrentSceneId = scene.Id }) })} ArObject " +
                         Quote(System.IO.Path.GetFileName(arObject.FilePathObject ?? "")) + (arObject.PickUpItem ? " (pick up)" : ""));
                return;
            }
            if (tap != null)
            {
                Line(Number(new Target { Tap = () => tap.SendTapped(view) }, enabled) + " Tap " + Name(element));
                _indent++;
                foreach (var child in Children(element))
                    Walk(child, true);
                _indent--;
                return;
            }
            foreach (var child in Children(element))
                Walk(child, summarised);
        }

        /// <summary>Prints a view that holds no other views; false when the element is not one.</summary>
        static bool Leaf(Element element, TapGestureRecognizer tap, bool showPlainLabels)
        {
            var view = element as View;
            bool enabled = view?.IsEnabled ?? true;
            string type = element.GetType().Name;
            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (tap != null)
                        Line(Number(new Target { Tap = () => tap.SendTapped(label) }, enabled) + " Label " + Quote(text));
                    else if (showPlainLabels && !string.IsNullOrWhiteSpace(text))
                        Line("Label " + Quote(text));
                    return true;
                case Button button:
                    Line(Number(new Target { Tap = button.SendClicked }, enabled) + " " + type + " " + Quote(button.Text));
                    return true;
                case ImageButton imageButton:
                    Line(Number(new Target { Tap = imageButton.SendClicked }, enabled) + " " + type + " " + Source(imageButton.Source));
                    return true;
                case InputView input:
                    Line(Number(new Target { Type = t => TypeInto(input, t) }, enabled) + " " + type + " " + Quote(input.Text) +
                         (string.IsNullOrEmpty(input.Placeholder) ? "" : " (" + Clean(input.Placeholder, 60) + ")"));
                    // The floating-label entry draws its error line under the text.
                    if (input is Xfx.XfxEntry xfx && !string.IsNullOrEmpty(xfx.ErrorText))
                        Line("  ! " + Quote(xfx.ErrorText));
                    return true;
                case Switch toggle:
                    Line(Number(new Target { Tap = () => toggle.IsToggled = !toggle.IsToggled }, enabled) + " " + type + (toggle.IsToggled ? " on" : " off"));
                    return true;
                case CheckBox check:
                    Line(Number(new Target { Tap = () => check.IsChecked = !check.IsChecked }, enabled) + " " + type + (check.IsChecked ? " checked" : " unchecked"));
                    return true;
                case Picker picker:
                    // A tap here only marks the picker as open. Unlike a tap on the phone, it does
                    // not set IsFocused, so the picker's Focused and Unfocused events are not
                    // raised. The same holds for the date and time pickers below.
                    Line(Number(new Target { Tap = () => _openPicker = picker, Pick = t => PickItem(picker, t) }, enabled) + " " + type + " " +
                         Quote(picker.Title) + " = " + Quote(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") +
                         " {" + string.Join(", ", picker.Items.Take(MaxItems).Select(i => Clean(i, 40))) + "}");
                    return true;
                case DatePicker date:
                    Line(Number(new Target { Tap = () => _openPicker = date, Pick = t => { date.Date = DateTime.Parse(t, CultureInfo.InvariantCulture); _openPicker = null; } }, enabled) +
                         " " + type + " " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return true;
                case TimePicker time:
                    Line(Number(new Target { Tap = () => _openPicker = time, Pick = t => { time.Time = TimeSpan.Parse(t, CultureInfo.InvariantCulture); _openPicker = null; } }, enabled) +
                         " " + type + " " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture));
                    return true;
                case Image image when tap != null:
                    Line(Number(new Target { Tap = () => tap.SendTapped(image) }, enabled) + " Tap image " + Source(image.Source));
                    return true;
                case Image _:
                    return true;
                case FFImageLoading.Forms.CachedImage cached when tap == null && showPlainLabels && (cached.Source is UriImageSource || cached.Source is FileImageSource):
                    Line("Image " + Source(cached.Source));
                    return true;
                case Slider slider:
                    Line(Number(new Target { Pick = t => slider.Value = double.Parse(t, CultureInfo.InvariantCulture) }, enabled) +
                         FormattableString.Invariant($" Slider {slider.Value:0.##} ({slider.Minimum:0.##}-{slider.Maximum:0.##})"));
                    return true;
                case Xamarin.RangeSlider.Forms.RangeSlider range:
                    // Picked as "LOW HIGH": the two thumbs dragged to those values.
                    Line(Number(new Target { Pick = t => { var v = t.Split(' ', StringSplitOptions.RemoveEmptyEntries); range.LowerValue = float.Parse(v[0], CultureInfo.InvariantCulture); range.UpperValue = float.Parse(v[1], CultureInfo.InvariantCulture); } }, enabled) +
                         FormattableString.Invariant($" RangeSlider {range.LowerValue:0.##}-{range.UpperValue:0.##} ({range.MinimumValue:0.##}-{range.MaximumValue:0.##})"));
                    return true;
                case WebView web:
                    Line("WebView " + WebSource(web.Source));
                    return true;
                case MediaManager.Forms.VideoView player:
                    // The player's own controls: a tap plays its source, or pauses and resumes it once it is the current item.
                    var media = MediaManager.CrossMediaManager.Current;
                    var item = media.Queue.Current;
                    bool playing = item != null && item.MediaUri == player.Source;
                    var controls = new Target { Tap = () => { if (media.Queue.Current?.MediaUri == player.Source) media.PlayPause(); else media.Play(player.Source); } };
                    Line((player.ShowControls ? Number(controls, enabled) + " " : "") + "Player " + Quote(player.Source) + " " +
                         (playing ? media.State + (item.Title != null ? " (" + Quote(item.Title) + ", " + Quote(item.AlbumImageUri) + ")" : "") : "Stopped"));
                    return true;
            }
            return false;
        }

        /// <summary>A web view's address; for a page given as HTML, the addresses of what it embeds.</summary>
        static string WebSource(WebViewSource source) => source switch
        {
            UrlWebViewSource url => url.Url,
            HtmlWebViewSource html => "html" + string.Concat(Regex.Matches(html.Html ?? "", "src=['\"]([^'\"]*)").Select(m => " " + System.Net.WebUtility.HtmlDecode(m.Groups[1].Value))),
            null => "none",
            _ => source.GetType().Name
        };

        /// <summary>
        /// Typing sets the whole text in one step. TextChanged therefore fires once, not once per
        /// character, and Completed (or the search, for a SearchBar) always follows. On the phone,
        /// Completed or the search comes only when the keyboard's return or search key is pressed.
        /// </summary>
        static void TypeInto(InputView input, string text)
        {
            input.Text = text;
            switch (input)
            {
                case Entry entry: entry.SendCompleted(); break;
                case Editor editor: editor.SendCompleted(); break;
                case SearchBar search: search.OnSearchButtonPressed(); break;
            }
        }

        static void PickItem(Picker picker, string text)
        {
            int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase)));
            if (index < 0)
                index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => i.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
            if (index < 0 && int.TryParse(text, out int number) && number >= 1 && number <= picker.Items.Count)
                index = number - 1;
            if (index < 0)
            {
                Note("no item " + Quote(text) + " in the picker");
                return;
            }
            picker.SelectedIndex = index;
            _openPicker = null;
        }

        /// <summary>Lets Focus() on a picker open it, as the platform would, so a picker that is not shown can still be picked from.</summary>
        static void Watch(VisualElement element)
        {
            if (!(element is Picker || element is DatePicker || element is TimePicker) || Watched.TryGetValue(element, out _))
                return;
            Watched.Add(element, null);
            element.FocusChangeRequested += (_, args) =>
            {
                args.Result = true;
                _openPicker = args.Focus ? element : _openPicker == element ? null : _openPicker;
            };
        }

        static void WatchHidden(Element element)
        {
            if (element is VisualElement visual)
                Watch(visual);
            if (!(element is ItemsView) && !(element is ListView))
                foreach (var child in Children(element))
                    WatchHidden(child);
        }

        // ---------- lists ----------

        /// <summary>The view made from the item template for an item, kept while the item stays in the list.</summary>
        static Element ItemView(Element owner, object item, DataTemplate template, List<object> keep)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, owner);
            if (template == null)
                return null;
            var views = ItemViews.GetOrCreateValue(owner);
            keep.Add(item);
            if (!views.TryGetValue(item, out var view))
            {
                view = (Element)template.CreateContent();
                if (view is BindableObject bindable)
                    ((BindableObject)view).BindingContext = item;
                if (owner is ItemsView itemsView)
                    itemsView.AddLogicalChild(view);
                else
                    view.Parent = owner;
                views[item] = view;
            }
            return view;
        }

        static void DropOldViews(Element owner, List<object> keep)
        {
            var views = ItemViews.GetOrCreateValue(owner);
            foreach (var item in views.Keys.Where(k => !keep.Contains(k)).ToList())
            {
                if (owner is ItemsView itemsView)
                    itemsView.RemoveLogicalChild(views[item]);
                views.Remove(item);
            }
        }

        /// <summary>A header, footer or empty view: a view, a text, or an object shown through its template.</summary>
        static void Extra(Element owner, object content, DataTemplate template, List<object> keep)
        {
            if (content == null)
                return;
            if (content is View view)
                Walk(view, false);
            else if (template != null)
                Walk(ItemView(owner, content, template, keep), false);
            else if (content is string text)
                Line("Label " + Quote(text));
        }

        static void Items(ItemsView items)
        {
            var keep = new List<object>();
            var structured = items as StructuredItemsView;
            var selectable = items as SelectableItemsView;
            var carousel = items as CarouselView;
            var groupable = items as GroupableItemsView;
            // The item the app last scrolled the list to is the one the screen shows in view.
            if (!ScrolledTo.TryGetValue(items, out var scrolled))
            {
                ScrolledTo.Add(items, scrolled = new StrongBox<ScrollToRequestEventArgs>());
                items.ScrollToRequested += (_, args) => scrolled.Value = args;
            }
            Extra(items, structured?.Header, structured?.HeaderTemplate, keep);
            var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
                Extra(items, items.EmptyView, items.EmptyViewTemplate, keep);
            var rows = new List<(object Item, bool Header)>();
            foreach (var entry in source)
                if (groupable != null && groupable.IsGrouped && entry is IEnumerable group)
                {
                    rows.Add((entry, true));
                    rows.AddRange(group.Cast<object>().Select(i => (i, false)));
                }
                else
                    rows.Add((entry, false));
            int shownRows = 0, position = 0;
            foreach (var (item, header) in rows)
            {
                if (header)
                {
                    Extra(items, item, groupable.GroupHeaderTemplate, keep);
                    continue;
                }
                int index = position++;
                // Only the first MaxItems rows (40) get a view made and a number to tap. On the
                // phone, the rows past them would come into view and take taps after scrolling.
                // Here they stay unmade and untappable, and only their count is printed.
                if (++shownRows > MaxItems)
                    continue;
                var view = ItemView(items, item, items.ItemTemplate, keep);
                string mark;
                bool chosen;
                if (carousel != null)
                {
                    mark = Number(new Target { Tap = () => { carousel.Position = index; carousel.CurrentItem = item; } });
                    chosen = carousel.Position == index;
                }
                else if (selectable != null && selectable.SelectionMode != SelectionMode.None)
                {
                    mark = Number(new Target { Tap = () => Select(selectable, item) }, items.IsEnabled);
                    chosen = selectable.SelectionMode == SelectionMode.Single
                        ? Equals(selectable.SelectedItem, item)
                        : selectable.SelectedItems?.Contains(item) == true;
                }
                else
                {
                    mark = "-";
                    chosen = false;
                }
                var to = scrolled.Value;
                bool inView = to != null && (to.Mode == ScrollToMode.Position ? to.Index == index : Equals(to.Item, item));
                Line(mark + " Item " + (view == null ? Quote(item?.ToString()) : Name(view)) + (chosen ? " *" : "") + (inView && carousel == null ? " (in view)" : ""));
                _indent++;
                Walk(view, true);
                _indent--;
            }
            if (shownRows > MaxItems)
                Line($"… {shownRows - MaxItems} more items");
            Extra(items, structured?.Footer, structured?.FooterTemplate, keep);
            DropOldViews(items, keep);
        }

        static void Select(SelectableItemsView view, object item)
        {
            if (view.SelectionMode == SelectionMode.Single)
                view.SelectedItem = item;
            else if (view.SelectedItems.Contains(item))
                view.SelectedItems.Remove(item);
            else
                view.SelectedItems.Add(item);
        }

        static void ListItems(ListView list)
        {
            var keep = new List<object>();
            Extra(list, list.Header, list.HeaderTemplate, keep);
            var source = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            int shownRows = 0;
            for (int g = 0; g < source.Count; g++)
            {
                bool grouped = list.IsGroupingEnabled && source[g] is IEnumerable;
                if (grouped)
                {
                    if (list.GroupHeaderTemplate != null)
                        Walk(ItemView(list, source[g], list.GroupHeaderTemplate, keep), false);
                    else
                        Line("Group " + Quote(list.GroupDisplayBinding is Binding b && b.Path != null
                            ? source[g].GetType().GetProperty(b.Path)?.GetValue(source[g])?.ToString()
                            : source[g].ToString()));
                }
                var rows = grouped ? ((IEnumerable)source[g]).Cast<object>().ToList() : new List<object> { source[g] };
                for (int i = 0; i < rows.Count; i++)
                {
                    // As in the CollectionView case, only the first 40 rows get a cell and a
                    // target. A ListView on the phone lets the user scroll to every row and tap
                    // it.
                    if (++shownRows > MaxItems)
                        continue;
                    var item = rows[i];
                    var cell = ItemView(list, item, list.ItemTemplate ?? new DataTemplate(typeof(TextCell)), keep) as Cell;
                    if (cell is TextCell text && list.ItemTemplate == null)
                        text.Text = item?.ToString();
                    int group = g, row = i;
                    var tap = new Target { Tap = () => { if (grouped) list.NotifyRowTapped(group, row, cell); else list.NotifyRowTapped(group, cell); } };
                    Line(Number(tap, list.IsEnabled && (cell?.IsEnabled ?? true)) + " Item " + (cell == null ? Quote(item?.ToString()) : Name(cell)) +
                         (Equals(list.SelectedItem, item) ? " *" : ""));
                    _indent++;
                    if (cell is ViewCell viewCell)
                        Walk(viewCell.View, true);
                    _indent--;
                }
            }
            if (shownRows > MaxItems)
                Line($"… {shownRows - MaxItems} more items");
            Extra(list, list.Footer, list.FooterTemplate, keep);
            DropOldViews(list, keep);
        }

        // ---------- commands ----------

        static void Execute(string line)
        {
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
            if (command == "answer")
            {
                Answer(rest);
                return;
            }
            if (Dialogs.Count > 0 && (command == "tap" || command == "type" || command == "pick" || command == "back" || command == "map"))
            {
                Dismiss();
                Note("the dialog was closed; the " + command + " went no further");
                return;
            }
            switch (command)
            {
                case "tap":
                case "type":
                case "pick":
                    var args = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                    if (args.Length == 0 || !int.TryParse(args[0], out int number) || number < 1 || number > Targets.Count)
                    {
                        Note("no [" + (args.Length > 0 ? args[0] : "") + "] on the screen");
                        return;
                    }
                    var target = Targets[number - 1];
                    string value = args.Length > 1 ? args[1] : "";
                    if (command == "tap" && target.Tap != null)
                        target.Tap();
                    else if (command == "type" && target.Type != null)
                        target.Type(value);
                    else if (command == "pick" && target.Pick != null)
                        target.Pick(value);
                    else
                        Note($"[{number}] takes {(target.Tap != null ? "tap" : target.Type != null ? "type" : "pick")}, not {command}");
                    break;
                case "back":
                    Back();
                    break;
                case "link":
                    App.SendOnAppLinkRequestReceived(new Uri(rest));
                    break;
                case "sleep":
                    // As Android does: the pages shown disappear when the app pauses, then it sleeps when it stops;
                    // on resume it first wakes, then its pages appear again.
                    _asleep = true;
                    UpdateShown();
                    App.SendSleep();
                    break;
                case "resume":
                    App.SendResume();
                    _asleep = false;
                    break;
                case "map":
                    TapMap(rest);
                    break;
                case "scroll":
                    // The lists on the screen are scrolled to their end: the renderer tells those with a threshold that it was reached.
                    foreach (var list in Lists.Where(l => l.RemainingItemsThreshold >= 0).ToList())
                        list.SendRemainingItemsThresholdReached();
                    break;
                default:
                    if (Commands.TryGetValue(command, out var handler))
                        handler(rest);
                    else
                        Note("commands: tap N, type N TEXT, pick N ITEM, map [LAT LON], scroll, back, link URL, answer TEXT, sleep, resume, quit" +
                             string.Concat(Commands.Keys.Select(k => ", " + k)));
                    break;
            }
        }

        /// <summary>A tap on the map shown on the screen (the last one printed): at LAT LON, or at the centre of what it shows.</summary>
        static void TapMap(string at)
        {
            var parts = at.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            double latitude = 0, longitude = 0;
            if (_map == null)
                Note("no map on the screen");
            else if (parts.Length == 0)
                _map.SendMapClicked(_map.VisibleRegion.Center);
            else if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude) &&
                     double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
                _map.SendMapClicked(new Xamarin.Forms.GoogleMaps.Position(latitude, longitude));
            else
                Note("map LAT LON: the point to tap, in degrees");
        }

        static void Back()
        {
            if (_openPicker != null)
            {
                _openPicker = null;
                return;
            }
            if (Popups.Count > 0)
            {
                Note("the popup does not close on back");
                return;
            }
            var top = Modals.LastOrDefault() ?? App.MainPage;
            if (top.SendBackButtonPressed())
                return;
            // When the shown page does not handle the back press and no navigation or modal stack
            // can pop, this stub only prints a note and the app stays on screen. On Android, the
            // back press would go on to the activity, which would finish and take the app off the
            // screen.
            var navigation = Chain().OfType<NavigationPage>().LastOrDefault(n => n.StackDepth > 1);
            if (navigation != null)
                navigation.PopAsync();
            else if (Modals.Count > 0)
                top.Navigation.PopModalAsync();
            else
                Note("back on the first page: the app would close");
        }

        static void Answer(string text)
        {
            var dialog = Dialogs.FirstOrDefault();
            if (dialog == null)
            {
                Note("no dialog to answer");
                return;
            }
            Dialogs.RemoveAt(0);
            switch (dialog)
            {
                case AlertArguments alert:
                    alert.SetResult(alert.Accept == null || Regex.IsMatch(text, "^(yes|y|ok|true|1)$", RegexOptions.IgnoreCase) ||
                                    string.Equals(text, alert.Accept, StringComparison.OrdinalIgnoreCase));
                    break;
                case ActionSheetArguments sheet:
                    var buttons = (sheet.Buttons ?? Enumerable.Empty<string>()).ToList();
                    string chosen = new[] { sheet.Destruction, sheet.Cancel }.Concat(buttons)
                        .FirstOrDefault(b => b != null && string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
                    if (chosen == null && int.TryParse(text, out int number) && number >= 1 && number <= buttons.Count)
                        chosen = buttons[number - 1];
                    sheet.SetResult(chosen ?? sheet.Cancel);
                    break;
                case PromptArguments prompt:
                    // An empty answer counts as cancel and gives null. On the platform, accepting
                    // an empty field gives an empty string, and this stub has no way to give that
                    // result.
                    prompt.SetResult(text.Length == 0 ? null : text);
                    break;
            }
        }

        static void Dismiss()
        {
            var dialog = Dialogs[0];
            Dialogs.RemoveAt(0);
            switch (dialog)
            {
                case AlertArguments alert: alert.SetResult(alert.Accept == null); break;
                case ActionSheetArguments sheet: sheet.SetResult(sheet.Cancel); break;
                case PromptArguments prompt: prompt.SetResult(null); break;
            }
        }

        /// <summary>Counts the HTTP requests under way, so the screen waits for their answers before it counts as idle.</summary>
        static class HttpWatch
        {
            static int _active;

            public static int Active => Volatile.Read(ref _active);

            static IDisposable _subscription;

            public static void Start() => _subscription ??= DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                            Interlocked.Increment(ref _active);
                        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                            Interlocked.Decrement(ref _active);
                    }), (name, _, _) => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }));

            class Observer<T> : IObserver<T>
            {
                readonly Action<T> _next;
                public Observer(Action<T> next) => _next = next;
                public void OnNext(T value) => _next(value);
                public void OnError(Exception error) { }
                public void OnCompleted() { }
            }
        }
    }
}
