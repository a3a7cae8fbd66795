// Stand-in for the device's screen and its user (MAUI cannot be had on this machine; there is no renderer): starts the
// app, shows the visible page as text, and acts on it by x:Name as a user would (type, click, tap, toggle, pick,
// list rows, alerts, back) — from typed commands (Run) or from tests (the methods below). Every action runs on the UI
// thread and then waits until the app has settled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui.Hosting
{
    public static class ConsoleScreen
    {
        const int DefaultSettleTimeoutMs = 30000;

        static readonly object gate = new object();
        static readonly object outputGate = new object();
        static readonly List<Alert> alerts = new List<Alert>();
        static readonly List<(string Title, string Message)> alertHistory = new List<(string, string)>();
        static readonly List<Exception> unhandledExceptions = new List<Exception>();
        static readonly Dictionary<string, (string Help, Action<string[]> Run)> extraCommands = new Dictionary<string, (string, Action<string[]>)>();
        static TextWriter output = Console.Out;
        static Application application;
        static int renderedUrls;

        static ConsoleScreen()
        {
            DeviceState.Print = WriteLine;
            UiLoop.PendingAlertCount = () =>
            {
                lock (gate)
                    return alerts.Count;
            };
            UiLoop.UnhandledException += ex =>
            {
                lock (gate)
                    unhandledExceptions.Add(ex);
                WriteLine($"[error] unhandled exception on the UI thread: {ex.GetType().Name}: {ex.Message}");
            };
        }

        /// <summary>Where the screen writes (standard output unless Run was given another writer).</summary>
        public static TextWriter Output
        {
            get => output;
            set => output = value ?? TextWriter.Null;
        }

        /// <summary>Writes a line on the screen output (also for other device stand-ins).</summary>
        public static void WriteLine(string line)
        {
            lock (outputGate)
            {
                output.WriteLine(line);
                output.Flush();
            }
        }

        /// <summary>Starts the app on the UI thread: makes it current, raises OnStart and shows its main page; then waits until it settles.</summary>
        public static void Start(Application app)
        {
            if (app == null)
                throw new ArgumentNullException(nameof(app));
            OnUi(() =>
            {
                if (Application.Current != app)
                    Application.Current = app;
                application = app;
                app.SendStart();
            });
            SettleOrSay();
        }

        /// <summary>The console runner: prints the page after each settle, runs one command per line, returns at end of input or on quit.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            Output = output;
            running = true;
            SettleOrSay();
            WriteLine(Render());
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                    continue;
                WriteLine("> " + line);
                var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                var verb = words[0].ToLowerInvariant();
                if (verb == "quit")
                    break;
                try
                {
                    if (Execute(verb, words.Skip(1).ToArray(), line))
                        WriteLine(Render());
                }
                catch (Exception ex)
                {
                    WriteLine($"error: {ex.Message}");
                }
            }
        }

        /// <summary>Adds a command verb for the console runner (other device stand-ins); it runs on the UI thread.</summary>
        public static void AddCommand(string verb, string help, Action<string[]> run)
        {
            lock (gate)
                extraCommands[verb.ToLowerInvariant()] = (help, run);
        }

        /// <summary>The text of what the visible page shows, then pending alerts and browser openings since the last render.</summary>
        public static string Render()
        {
            var page = OnUi(() => new ScreenTree(VisiblePage()).Render());
            var text = new System.Text.StringBuilder(page);
            var urls = DeviceState.OpenedUrls;
            lock (gate)
            {
                foreach (var alert in alerts)
                {
                    var buttons = alert.Accept == null ? alert.Cancel : $"{alert.Accept}/{alert.Cancel}";
                    text.AppendLine($"ALERT {alert.Title}: {OneLine(alert.Message)} [{buttons}]");
                }
                for (int i = renderedUrls; i < urls.Count; i++)
                    text.AppendLine($"BROWSER {urls[i]}");
                renderedUrls = urls.Count;
            }
            return text.ToString().TrimEnd('\r', '\n');
        }

        // ---- actions (tests and console) ----

        public static void Type(string name, string text) => Act(() =>
        {
            switch (FindUsable(name))
            {
                case Entry entry:
                    entry.Text = text;
                    break;
                case EntryCell cell:
                    cell.Text = text;
                    break;
                case var other:
                    throw new InvalidOperationException($"{name} is a {other.GetType().Name}, not a text entry");
            }
        });

        public static void Click(string name) => Act(() =>
        {
            switch (FindUsable(name))
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton imageButton:
                    imageButton.SendClicked();
                    break;
                case var other:
                    throw new InvalidOperationException($"{name} is a {other.GetType().Name}, not a button");
            }
        });

        /// <summary>Taps an element: its tap gestures that need this number of taps fire.</summary>
        public static void Tap(string name, int taps = 1) => Act(() =>
        {
            if (!(FindUsable(name) is View view))
                throw new InvalidOperationException($"{name} is not a view");
            var recognizers = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(r => r.NumberOfTapsRequired == taps).ToList();
            if (recognizers.Count == 0)
                throw new InvalidOperationException($"{name} has no tap gesture for {taps} tap(s)");
            foreach (var recognizer in recognizers)
                recognizer.SendTapped(view);
        });

        /// <summary>Toggles a Switch or SwitchCell (to the given state, else to the other); false when refused because it is disabled or hidden.</summary>
        public static bool Toggle(string name, bool? on = null)
        {
            var done = OnUi(() =>
            {
                var element = FindElement(name);
                var refusal = Refusal(element, name);
                if (refusal != null)
                {
                    WriteLine($"toggle refused: {refusal}");
                    return false;
                }
                switch (element)
                {
                    case Switch toggle:
                        toggle.IsToggled = on ?? !toggle.IsToggled;
                        break;
                    case SwitchCell cell:
                        cell.On = on ?? !cell.On;
                        break;
                    default:
                        throw new InvalidOperationException($"{name} is a {element.GetType().Name}, not a switch");
                }
                return true;
            });
            SettleOrSay();
            return done;
        }

        /// <summary>Picks the item with this text in a Picker.</summary>
        public static void Pick(string name, string item) => Act(() =>
        {
            if (!(FindUsable(name) is Picker picker))
                throw new InvalidOperationException($"{name} is not a picker");
            int index = picker.Items.IndexOf(item);
            if (index < 0)
                index = picker.Items.ToList().FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new InvalidOperationException($"{name} has no item \"{item}\" (items: {string.Join(", ", picker.Items)})");
            picker.SelectedIndex = index;
        });

        public static void SetDate(string name, DateTime date) => Act(() =>
        {
            if (!(FindUsable(name) is DatePicker picker))
                throw new InvalidOperationException($"{name} is not a date picker");
            picker.Date = date;
        });

        public static void SetTime(string name, TimeSpan time) => Act(() =>
        {
            if (!(FindUsable(name) is TimePicker picker))
                throw new InvalidOperationException($"{name} is not a time picker");
            picker.Time = time;
        });

        public static void Select(string list, int row) => Act(() => Rows(list, row).SelectRow(row));
        public static void TapRow(string list, int row) => Act(() => Rows(list, row).TapRow(row));
        public static void DoubleTapRow(string list, int row) => Act(() => Rows(list, row).DoubleTapRow(row));
        public static void SwipeRow(string list, int row) => Act(() => Rows(list, row).SwipeRow(row));
        public static void TapSwipeItem(string list, int row) => Act(() => Rows(list, row).TapSwipeItem(row));

        /// <summary>Dismisses the oldest pending alert with its accept button (a one-button alert with its only button).</summary>
        public static void Ok() => Dismiss(true);

        /// <summary>Dismisses the oldest pending alert with its cancel button.</summary>
        public static void Cancel() => Dismiss(false);

        /// <summary>The hardware back button: offered to the visible page, else the navigation pops.</summary>
        public static void Back() => Act(() =>
        {
            var main = (application ?? Application.Current)?.MainPage;
            if (main == null || !main.SendBackButtonPressed())
                WriteLine("[back] nothing to go back to: the app would move to the background");
        });

        /// <summary>The app goes to the background (OnSleep).</summary>
        public static void Sleep() => Act(() => (application ?? Application.Current)?.SendSleep());

        /// <summary>The app comes back to the foreground (OnResume).</summary>
        public static void Resume() => Act(() => (application ?? Application.Current)?.SendResume());

        /// <summary>The element with this x:Name on the visible page (its name scope, then the rows and cells), or null.</summary>
        public static T Find<T>(string name) where T : class => OnUi(() => new ScreenTree(VisiblePage()).Find(name) as T);

        /// <summary>The page the screen shows (the top page of a navigation page).</summary>
        public static Page CurrentPage => OnUi(VisiblePage);

        /// <summary>The alerts waiting for the user, oldest first.</summary>
        public static IReadOnlyList<(string Title, string Message)> Alerts
        {
            get
            {
                lock (gate)
                    return alerts.Select(a => (a.Title, a.Message)).ToList();
            }
        }

        /// <summary>Every alert shown since the start (or the last Reset), oldest first.</summary>
        public static IReadOnlyList<(string Title, string Message)> AlertHistory
        {
            get
            {
                lock (gate)
                    return alertHistory.ToList();
            }
        }

        /// <summary>The addresses the device's browser opened, oldest first.</summary>
        public static IReadOnlyList<string> OpenedUrls => DeviceState.OpenedUrls;

        /// <summary>Exceptions that escaped page code on the UI thread (an app would have crashed).</summary>
        public static IReadOnlyList<Exception> UnhandledExceptions
        {
            get
            {
                lock (gate)
                    return unhandledExceptions.ToList();
            }
        }

        /// <summary>Whether the device has internet (Connectivity.NetworkAccess).</summary>
        public static bool NetworkAvailable
        {
            get => DeviceState.NetworkAvailable;
            set => DeviceState.NetworkAvailable = value;
        }

        /// <summary>The device's position (Geolocation); null when it has no fix.</summary>
        public static Location Location
        {
            get => DeviceState.Location;
            set => DeviceState.Location = value;
        }

        /// <summary>What the user answers when the app asks for this permission (Granted unless set otherwise).</summary>
        public static void SetPermission<TPermission>(PermissionStatus answer) where TPermission : Permissions.BasePermission
            => DeviceState.SetAnswer(typeof(TPermission), answer);

        /// <summary>Waits until the UI thread has been idle for a short quiet period and no handler is busy except on alerts.</summary>
        public static bool Settle(int timeoutMs = DefaultSettleTimeoutMs) => UiLoop.Current.Settle(timeoutMs);

        /// <summary>Waits until the condition (evaluated on the UI thread) holds; false at the time-out.</summary>
        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                if (OnUi(condition))
                    return true;
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(50);
            }
        }

        public static T OnUi<T>(Func<T> func) => UiLoop.Current.Invoke(func);

        public static void OnUi(Action action) => UiLoop.Current.Invoke(() =>
        {
            action();
            return true;
        });

        /// <summary>Drops all state (app, pages, alerts, device values, queued work and timers) so that an app can be started again.</summary>
        public static void Reset()
        {
            UiLoop.Shutdown();
            lock (gate)
            {
                alerts.Clear();
                alertHistory.Clear();
                unhandledExceptions.Clear();
                renderedUrls = 0;
            }
            DeviceState.Reset();
            application = null;
            Application.Current = null;
        }

        // ---- used by Page.DisplayAlert ----

        internal static Task<bool> ShowAlert(Page page, string title, string message, string accept, string cancel)
        {
            var alert = new Alert(title, message, accept, cancel);
            lock (gate)
            {
                alerts.Add(alert);
                alertHistory.Add((title, message));
            }
            return alert.Result.Task;
        }

        // ---- internals ----

        static void Act(Action action)
        {
            OnUi(action);
            SettleOrSay();
        }

        static bool running;

        /// <summary>
        /// Waits until the app settles; in the console runner a screen that stays unchanged for half a second
        /// while the app still works (e.g. awaits a delay) is shown too, as a phone's screen would show it.
        /// </summary>
        static void SettleOrSay()
        {
            var limit = System.Diagnostics.Stopwatch.StartNew();
            bool shown = false;
            while (!UiLoop.Current.IsSettled)
            {
                if (limit.ElapsedMilliseconds > DefaultSettleTimeoutMs)
                {
                    WriteLine($"[screen] the app did not settle within {DefaultSettleTimeoutMs / 1000} s");
                    return;
                }
                if (running && !shown && UiLoop.Current.IsIdleFor(500))
                {
                    WriteLine(Render() + Environment.NewLine + "[screen] (the app is still working)");
                    shown = true;
                }
                Thread.Sleep(20);
            }
        }

        static void Dismiss(bool accept)
        {
            Act(() =>
            {
                Alert alert;
                lock (gate)
                {
                    if (alerts.Count == 0)
                        throw new InvalidOperationException("no alert is shown");
                    alert = alerts[0];
                    alerts.RemoveAt(0);
                }
                alert.Result.TrySetResult(accept && alert.Accept != null);
            });
        }

        static Page VisiblePage()
        {
            var page = (application ?? Application.Current)?.MainPage;
            while (page is NavigationPage navigation && navigation.CurrentPage != null)
                page = navigation.CurrentPage;
            return page;
        }

        static Element FindElement(string name)
        {
            var page = VisiblePage();
            if (page == null)
                throw new InvalidOperationException("no page is shown");
            return new ScreenTree(page).Find(name) as Element
                ?? throw new InvalidOperationException($"no element named {name} on {page.GetType().Name}");
        }

        static Element FindUsable(string name)
        {
            var element = FindElement(name);
            var refusal = Refusal(element, name);
            if (refusal != null)
                throw new InvalidOperationException(refusal);
            return element;
        }

        /// <summary>Why the user cannot use the element (hidden or disabled, itself or a parent), or null.</summary>
        static string Refusal(Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsVisible)
                    return e == element ? $"{name} is not visible" : $"{name} is not visible (a parent is hidden)";
                if ((e is VisualElement v && !v.IsEnabled) || (e is Cell cell && !cell.IsEnabled))
                    return e == element ? $"{name} is disabled" : $"{name} is disabled (a parent is disabled)";
            }
            return null;
        }

        static IListRows Rows(string name, int row)
        {
            if (!(FindUsable(name) is IListRows list))
                throw new InvalidOperationException($"{name} is not a list view");
            if (row < 0 || row >= list.Rows.Count)
                throw new InvalidOperationException($"{name} has no row {row} (rows: {list.Rows.Count})");
            return list;
        }

        static string OneLine(string text) => Regex.Replace(text ?? string.Empty, @"\s*\r?\n\s*", " / ").Trim(' ', '/');

        /// <summary>Runs one console command; true when the page should be printed after it.</summary>
        static bool Execute(string verb, string[] args, string line)
        {
            string Arg(int index) => index < args.Length ? args[index] : throw new InvalidOperationException($"{verb}: missing argument (help lists the commands)");
            string Rest() => Regex.Match(line, @"^\S+\s+\S+\s?(.*)$").Groups[1].Value;
            int Row() => int.Parse(Arg(1), CultureInfo.InvariantCulture);

            switch (verb)
            {
                case "help":
                    WriteLine(Help());
                    return false;
                case "type":
                    Arg(0);
                    Type(args[0], Rest());
                    return true;
                case "click":
                    Click(Arg(0));
                    return true;
                case "tap":
                    Tap(Arg(0), args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 1);
                    return true;
                case "toggle":
                    bool? on = args.Length > 1 ? args[1].ToLowerInvariant() switch
                    {
                        "on" => true,
                        "off" => false,
                        _ => throw new InvalidOperationException("toggle: say on or off"),
                    } : null;
                    return Toggle(Arg(0), on);
                case "pick":
                    Arg(1);
                    Pick(args[0], Rest());
                    return true;
                case "date":
                    SetDate(Arg(0), DateTime.ParseExact(Arg(1), "yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return true;
                case "time":
                    SetTime(Arg(0), TimeSpan.ParseExact(Arg(1), @"h\:mm", CultureInfo.InvariantCulture));
                    return true;
                case "select":
                    Select(Arg(0), Row());
                    return true;
                case "taprow":
                    TapRow(Arg(0), Row());
                    return true;
                case "doubletap":
                    DoubleTapRow(Arg(0), Row());
                    return true;
                case "swipe":
                    SwipeRow(Arg(0), Row());
                    return true;
                case "tapswipe":
                    TapSwipeItem(Arg(0), Row());
                    return true;
                case "ok":
                    Ok();
                    return true;
                case "cancel":
                    Cancel();
                    return true;
                case "back":
                    Back();
                    return true;
                case "wait":
                    Thread.Sleep(int.Parse(Arg(0), CultureInfo.InvariantCulture));
                    SettleOrSay();
                    return true;
                case "network":
                    NetworkAvailable = Arg(0).ToLowerInvariant() switch
                    {
                        "on" => true,
                        "off" => false,
                        _ => throw new InvalidOperationException("network: say on or off"),
                    };
                    WriteLine($"[network] {(NetworkAvailable ? "on" : "off")}");
                    return false;
                case "location":
                    Location = new Location(double.Parse(Arg(0), CultureInfo.InvariantCulture), double.Parse(Arg(1), CultureInfo.InvariantCulture));
                    WriteLine($"[location] {Location}");
                    return false;
                case "show":
                    SettleOrSay();
                    return true;
            }

            (string Help, Action<string[]> Run) extra;
            lock (gate)
            {
                if (!extraCommands.TryGetValue(verb, out extra))
                    throw new InvalidOperationException($"unknown command {verb} (help lists the commands)");
            }
            Act(() => extra.Run(args));
            return true;
        }

        static string Help()
        {
            var lines = new List<string>
            {
                "type <name> <text...>     type text into an entry",
                "click <name>              click a button",
                "tap <name> [count]        tap an element (count taps)",
                "toggle <name> [on|off]    toggle a switch",
                "pick <name> <item text>   pick an item in a picker",
                "date <name> <yyyy-MM-dd>  set a date picker",
                "time <name> <HH:mm>       set a time picker",
                "select <list> <row>       select a list row",
                "taprow <list> <row>       tap a list row",
                "doubletap <list> <row>    double-tap a list row",
                "swipe <list> <row>        swipe a list row open",
                "tapswipe <list> <row>     tap the swiped-open item of a row",
                "ok | cancel               dismiss the oldest alert",
                "back                      hardware back button",
                "wait <ms>                 let time pass",
                "network on|off            switch the device's network",
                "location <lat> <lon>      move the device",
                "show                      print the page again",
                "quit                      end",
            };
            lock (gate)
            {
                foreach (var pair in extraCommands.OrderBy(p => p.Key))
                    lines.Add($"{pair.Key,-25} {pair.Value.Help}");
            }
            return string.Join(Environment.NewLine, lines);
        }

        sealed class Alert
        {
            public Alert(string title, string message, string accept, string cancel)
            {
                Title = title;
                Message = message;
                Accept = accept;
                Cancel = cancel;
            }

            public string Title { get; }
            public string Message { get; }
            public string Accept { get; }
            public string Cancel { get; }
            public TaskCompletionSource<bool> Result { get; } = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }
}
