// Stands in for the phone that runs the app (src/Droid/MainActivity.cs with the Forms Android
// platform): starts the app as MainActivity does, runs it on one main loop, shows its pages as text
// (Screen.cs) and takes a user's commands (tap, type, back, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PanCardView;
using PelmeLin.Services;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelmeLin.Phone
{
    public sealed partial class Phone : IDisposable
    {
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(15);
        private static Dictionary<FieldInfo, object> appStatics;
        private readonly PhoneServices services;
        private readonly List<string> notes = new List<string>();
        private readonly List<object> dialogs = new List<object>(); // AlertArguments / ActionSheetArguments, newest last
        private readonly List<Timer> timers = new List<Timer>();
        private List<Page> shown = new List<Page>();
        private volatile int dialogCount;
        private bool refreshing;
        private PhoneTicker ticker;

        public Phone(string id, string dataDir = null)
        {
            Id = id;
            DataDir = dataDir ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".phone-standin", id);
            services = new PhoneServices(this);
        }

        /// <summary>The phone that is running; the services registered with Forms act for it.</summary>
        public static Phone Current { get; private set; }

        public string Id { get; }

        public string DataDir { get; }

        public Loop Loop { get; private set; }

        public App App { get; private set; }

        public bool Closed { get; private set; }

        /// <summary>What the connectivity plugin reports (the offline/online commands).</summary>
        public bool Connected { get => services.IsConnected; set => services.IsConnected = value; }

        /// <summary>The shown pages, outermost (top modal or MainPage) first, the leaf last.</summary>
        public IReadOnlyList<Page> ShownPages => shown;

        public Page ShownPage => shown.LastOrDefault();

        public List<Exception> Crashes { get; } = new List<Exception>();

        /// <summary>Where full crash traces go (the console program: stderr).</summary>
        public TextWriter Log { get; set; }

        /// <summary>Starts the app as MainActivity does and returns the first screen.</summary>
        public string Start(bool connected = true)
        {
            if (Current != null && Current != this)
                Current.Dispose();
            Current = this;
            Connected = connected;
            HttpWatch.Install();
            Loop = new Loop { Crashed = Crash, AfterEach = Refresh };
            Run(() =>
            {
                ResetAppStatics();
                // Forms.Init
                Device.PlatformServices = new PlatformServices(this);
                Device.Info = new PhoneDeviceInfo();
                // The idiom is always Phone here, whereas Forms on a real device reports Phone or
                // Tablet from its screen.
                Device.SetIdiom(TargetIdiom.Phone);
                Ticker.SetDefault(ticker = new PhoneTicker(this));
                _ = typeof(App).Assembly; // loaded before DependencyService first looks for [assembly: Dependency]
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(services);
                DependencyService.RegisterSingleton<IDeserializer>(services);
                DependencyService.RegisterSingleton<IMessage>(services);
                DependencyService.RegisterSingleton<ICloseApplication>(services);
                var clear = typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
                clear.Invoke(clear.IsStatic ? null : MessagingCenter.Instance, null);
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, a) => ShowDialog(a));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, a) => ShowDialog(a));
                CrossConnectivity.Current = services;
                CrossDeviceInfo.Current = services;
                CrossMedia.Current = services;
                DeviceHost.Open = (what, target) => Note($"opened {what}: {target}");
                DeviceHost.Display = new DisplayInfo(1080, 1920, 3);
                // MainActivity.OnCreate
                if (!CrossConnectivity.Current.IsConnected)
                    App.isOffline = true;
                App = new App();
                App.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage)) // a new MainPage gets a new platform: no modals
                        (typeof(NavigationProxy).GetField("_modalStack", BindingFlags.NonPublic | BindingFlags.Instance)
                            .GetValue(App.NavigationProxy) as Lazy<List<Page>>)?.Value.Clear();
                };
                App.SendStart();
            });
            return Settle();
        }

        /// <summary>Runs one command line and returns the screen after it (or an `error: ...` line).</summary>
        public string Do(string command)
        {
            command = command.Trim();
            if (Closed)
                return "closed";
            string error = null;
            if (!Run(() => error = Execute(command)))
                return "error: the app is not responding";
            return error != null ? "error: " + error : Settle();
        }

        /// <summary>The screen now, with what happened since the last one.</summary>
        public string Screen()
        {
            string screen = "error: the app is not responding";
            Run(() => screen = Render());
            return screen;
        }

        /// <summary>Closes the app as leaving it would: it goes to sleep and its properties are saved.</summary>
        public void Close()
        {
            if (Closed || Loop == null)
                return;
            Closed = true;
            Run(() =>
            {
                App?.SendSleep();
                App?.SavePropertiesAsync();
            });
        }

        public void Dispose()
        {
            if (Loop == null)
                return;
            Close();
            lock (timers)
                timers.ForEach(t => t.Dispose());
            ticker?.Stop();
            Loop.Stop();
            if (Current == this)
                Current = null;
        }

        internal void Note(string line)
        {
            lock (notes)
                notes.Add(line);
        }

        internal void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // Each firing runs on the loop and rearms only while the callback returns true and the
            // app is not closed, so timers stop after Close, unlike Device.StartTimer on Android,
            // which keeps firing while the app sleeps.
            timer = new Timer(_ => Loop.Post(__ =>
            {
                if (!Closed && callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null));
            lock (timers)
                timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        private bool Run(Action action) => Loop.Invoke(action, Patience);

        private void Crash(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            // A throwing work item is recorded here and the loop goes on, while an unhandled
            // exception on Android's main thread ends the app.
            Crashes.Add(e);
            Log?.WriteLine(e);
            Note($"crash: {e.GetType().FullName}: {e.Message}");
        }

        /// <summary>Waits until the app is idle, then a short quiet time; gives up after 15 s.</summary>
        private string Settle()
        {
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (quiet.ElapsedMilliseconds < 100)
            {
                if (total.Elapsed > Patience)
                {
                    Note("busy: the app is still working after 15 s");
                    break;
                }
                if (Loop.Busy(dialogCount > 0))
                    quiet.Restart();
                Thread.Sleep(5);
            }
            return Screen();
        }

        /// <summary>
        /// A later phone in the same process starts the app as a fresh process would: App's static fields
        /// (where the app keeps its state) get back their first values, the in-memory Preferences are emptied.
        /// </summary>
        private static void ResetAppStatics()
        {
            var fields = typeof(App).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly);
            if (appStatics == null)
                appStatics = fields.ToDictionary(f => f, f => f.GetValue(null));
            else
                foreach (var (field, value) in appStatics)
                    field.SetValue(null, value);
            (typeof(Preferences).GetField("values", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as IDictionary)?.Clear();
        }

        /// <summary>Top modal or MainPage, then into NavigationPage/TabbedPage current pages.</summary>
        private List<Page> Chain()
        {
            var chain = new List<Page>();
            var main = App?.MainPage;
            if (main == null)
                return chain;
            var modals = main.Navigation.ModalStack;
            for (var page = modals.Count > 0 ? modals[modals.Count - 1] : main; page != null && !chain.Contains(page); page = (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        /// <summary>After each work item: shown pages are platform-enabled and get Appearing/Disappearing.</summary>
        private void Refresh()
        {
            if (refreshing || App == null)
                return;
            refreshing = true;
            try
            {
                // Appearing and Disappearing come from diffing the shown chain after each work
                // item, for up to ten rounds while handlers keep changing it, rather than being
                // sent by the platform as pages come and go on Android; a page shown and replaced
                // within one work item gets neither.
                for (int i = 0; i < 10; i++)
                {
                    var chain = Chain();
                    chain.ForEach(p => p.IsPlatformEnabled = true);
                    if (chain.SequenceEqual(shown))
                        break;
                    var old = shown;
                    shown = chain;
                    old.Where(p => !chain.Contains(p)).ToList().ForEach(p => p.SendDisappearing());
                    chain.Where(p => !old.Contains(p)).ToList().ForEach(p => p.SendAppearing());
                }
            }
            finally
            {
                refreshing = false;
            }
        }

        private void ShowDialog(object arguments)
        {
            dialogs.Add(arguments);
            dialogCount = dialogs.Count;
        }

        private void CloseDialog(object dialog, string button)
        {
            dialogs.Remove(dialog);
            dialogCount = dialogs.Count;
            if (dialog is AlertArguments alert)
                alert.SetResult(button != null && button == alert.Accept);
            else
                ((ActionSheetArguments)dialog).SetResult(button);
        }

        private string Execute(string line)
        {
            var verb = line.Split(' ')[0];
            var rest = line.Substring(verb.Length).Trim();
            var (n, name) = (int.TryParse(rest.Split(' ')[0], out var k) ? k : 0, rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1).Trim() : "");
            Render(withNotes: false); // the elements as they are now
            switch (verb)
            {
                case "tap": return Tap(rest);
                case "type": return Type(rest);
                case "done":
                    var error = Find(rest, i => i.Element is InputView, out var input);
                    if (input?.Element is Entry entry) entry.SendCompleted();
                    else if (input?.Element is Editor editor) editor.SendCompleted();
                    else if (input?.Element is SearchBar search) search.OnSearchButtonPressed();
                    return error;
                case "row":
                    var list = lists.FirstOrDefault(l => name == "" || l.Name == name);
                    if (list.List == null) return name == "" ? "no list on the screen" : "no list " + name;
                    if (n < 1 || n > list.Rows.Count) return $"no row {n} (the list has {list.Rows.Count})";
                    list.List.NotifyRowTapped(list.Rows[n - 1].Group, list.Rows[n - 1].Index, list.Rows[n - 1].Cell);
                    return null;
                case "swipe":
                    var cards = items.Where(i => i.Element is CardsView && (name == "" || i.Name == name)).Select(i => (CardsView)i.Element).FirstOrDefault();
                    if (cards == null) return name == "" ? "no cards on the screen" : "no cards " + name;
                    int count = cards.ItemsSource?.Cast<object>().Count() ?? 0;
                    if (n < 1 || n > count) return $"no card {n} (there are {count})";
                    // Jumps straight to card n, possibly past several cards, where a finger swipe
                    // on a phone moves one card at a time.
                    cards.SelectedIndex = n - 1;
                    return null;
                case "tab":
                    var tabs = shown.OfType<TabbedPage>().LastOrDefault();
                    if (tabs == null) return "no tabs on the screen";
                    if (n < 1 || n > tabs.Children.Count) return $"no tab {n} (there are {tabs.Children.Count})";
                    tabs.CurrentPage = tabs.Children[n - 1];
                    return null;
                // Without a dialog, back goes to the outermost shown page and then pops a modal;
                // when neither takes it, nothing happens, whereas Android would finish the
                // activity and leave the app.
                case "back":
                    if (dialogs.Count > 0) // a dialog takes the back button: it is cancelled
                        CloseDialog(dialogs[^1], (dialogs[^1] as ActionSheetArguments)?.Cancel);
                    else if (shown.Count > 0 && !shown[0].SendBackButtonPressed() && App.MainPage.Navigation.ModalStack.Count > 0)
                        _ = App.MainPage.Navigation.PopModalAsync();
                    return null;
                case "answer":
                    var dialog = dialogs.LastOrDefault(d => d is AlertArguments a ? rest == a.Accept || rest == a.Cancel
                        : d is ActionSheetArguments s && (s.Buttons.Contains(rest) || rest == s.Cancel || rest == s.Destruction));
                    if (dialog == null) return dialogs.Count == 0 ? "no alert is shown" : "no button " + rest;
                    CloseDialog(dialog, rest);
                    return null;
                case "photo":
                    if (!File.Exists(rest)) return "no file " + rest;
                    services.Photo = Path.GetFullPath(rest);
                    return null;
                case "offline": Connected = false; return null;
                case "online": Connected = true; return null;
                case "quit": Close(); return null;
                default: return $"unknown command {verb} (tap, type, done, row, swipe, tab, back, answer, photo, offline, online, quit)";
            }
        }

        private string Tap(string what)
        {
            var error = Find(what, i => i.Element is Button || i.Element is ImageButton || TapTarget(i.Element) != null, out var item, preferOnly: true);
            if (error != null) return error;
            if (item.Element is VisualElement { IsEnabled: false } && (item.Element is Button || item.Element is ImageButton)) return what + " is disabled";
            if (item.Element is Button button) button.SendClicked();
            else if (item.Element is ImageButton imageButton) imageButton.SendClicked();
            else if (TapTarget(item.Element) is View target) target.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(target);
            else return what + " is not tappable";
            return null;
        }

        /// <summary>"type KEY TEXT": KEY is the longest field name, placeholder or title that starts the line.</summary>
        private string Type(string line)
        {
            var (item, key) = items.Where(i => i.Element is InputView)
                .SelectMany(i => new[] { i.Name, i.Hint }.Where(k => !string.IsNullOrEmpty(k) && (line == k || line.StartsWith(k + " "))).Select(k => (i, k)))
                .OrderByDescending(x => x.k.Length).FirstOrDefault();
            if (item == null) return "no entry " + line.Split(' ')[0];
            var input = (InputView)item.Element;
            if (!input.IsEnabled || input.IsReadOnly) return key + " is disabled";
            // The text is set in one assignment, so TextChanged fires once, where a phone's
            // keyboard changes it one character at a time.
            input.Text = line.Length > key.Length ? line.Substring(key.Length + 1) : "";
            return null;
        }
    }
}
