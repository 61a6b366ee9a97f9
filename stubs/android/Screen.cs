// Stand-in for the phone's display and touch: a text screen that shows the page on screen and takes commands
// (type, tap, select, pick, refresh, menu, back, yes/no/ok, show, quit), the same calls public for the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class Screen
    {
        static readonly Transcript transcript = new Transcript(Console.Out);

        public static Screen Current { get; private set; }

        internal readonly UiThread Ui = new UiThread();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        List<Page> shown = new List<Page>();

        public Application Application { get; private set; }
        public bool Closed { get; private set; }

        /// <summary>Everything printed since this launch: screens, alerts, and what the app and phone printed.</summary>
        public string Output => transcript.Text;

        /// <summary>The page on screen.</summary>
        public Page Page => shown.LastOrDefault();

        /// <summary>The alert that waits for an answer, as the screen prints it, or null.</summary>
        public string Alert
        {
            get { lock (alerts) return alerts.Count == 0 ? null : Describe(alerts[0]); }
        }

        Screen()
        {
            // Alerts wait in this queue until a yes, ok or no command answers them, where Android
            // shows each one as a dialog.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                lock (alerts) alerts.Add(alert);
            });
            Ui.AfterWork = Update;
        }

        /// <summary>Does what Android does at a launch: creates the MainLauncher activity and calls its OnCreate.</summary>
        public static Screen Launch(System.Reflection.Assembly app)
        {
            Current?.Stop();
            Console.SetOut(transcript);
            transcript.Clear();
            Routing.Register();
            Current = new Screen();
            var activity = app.GetTypes().Single(t => t.GetCustomAttributes(typeof(global::Android.App.ActivityAttribute), false)
                .Cast<global::Android.App.ActivityAttribute>().Any(a => a.MainLauncher));
            Current.Ui.Invoke(() => ((global::Android.App.Activity)Activator.CreateInstance(activity)).Create(null));
            Current.Settle();
            return Current;
        }

        void Stop()
        {
            Ui.Stop();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        }

        internal void Load(Application application)
        {
            Application = application;
            // As on Android, a new main page drops the modal pages.
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage))
                    return;
                var navigation = application.MainPage.Navigation;
                while (navigation.ModalStack.Count > 0)
                    navigation.PopModalAsync(false);
            };
            Update();
        }

        internal void Close()
        {
            Closed = true;
            Console.WriteLine("app closed");
        }

        /// <summary>Follows the page on screen: the old one disappears, the new one is enabled and appears.</summary>
        void Update()
        {
            for (var round = 0; round < 10; round++)
            {
                var path = new List<Page>();
                var page = Application?.MainPage;
                if (page != null && page.Navigation.ModalStack.Count > 0)
                    page = page.Navigation.ModalStack.Last();
                while (page != null)
                {
                    path.Add(page);
                    page = page is MasterDetailPage md ? (md.IsPresented ? md.Master : md.Detail)
                        : page is NavigationPage nav ? nav.CurrentPage : null;
                }
                if (path.SequenceEqual(shown))
                    return;
                var old = shown;
                shown = path;
                foreach (var gone in old.Except(path).Reverse())
                    gone.SendDisappearing();
                foreach (var come in path)
                    come.IsPlatformEnabled = true;
                foreach (var come in path.Except(old))
                    come.SendAppearing();
            }
        }

        void Settle() => Ui.WaitIdle(() => { lock (alerts) return alerts.Count > 0; }, TimeSpan.FromSeconds(20));

        /// <summary>Runs one command line and gives back what the screen prints after it.</summary>
        public string Do(string line)
        {
            var mark = transcript.Length;
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (words.Length == 0)
                    return "";
                Ui.Invoke(() => Command(words, line.Trim()));
                Settle();
                Console.Write(Show());
            }
            catch (ScreenError e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("crash: " + e.GetBaseException().Message);
            }
            return transcript.Text.Substring(mark);
        }

        void Command(string[] w, string line)
        {
            string Rest(int from) => string.Join(" ", line.Split(' ', from + 1, StringSplitOptions.RemoveEmptyEntries).Skip(from));
            int Row(string s) => int.TryParse(s, out var n) ? n : throw new ScreenError("no row " + s);
            switch (w[0] + "/" + w.Length)
            {
                case "show/1": return;
                case "yes/1": case "ok/1": Answer(true); return;
                case "no/1": Answer(false); return;
                case "menu/1": Menu(); return;
                case "back/1": Back(); return;
                case "tap/2": Tap(w[1]); return;
                case "refresh/2": Find<ListView>(Page, w[1]).SendRefreshing(); return;
                case "select/3": Select(w[1], Row(w[2])); return;
                case "tap/4": Tap(CellOf(w[1], Row(w[2])), w[3]); return;
            }
            if (w[0] == "type" && w.Length >= 2)
            {
                var row = w.Length >= 4 && int.TryParse(w[2], out _);
                var entry = row ? FindEntry(CellOf(w[1], Row(w[2])), w[3]) : FindEntry(Page, w[1]);
                var text = Rest(row ? 4 : 2);
                if (entry is Entry e) e.Text = text; else ((Editor)entry).Text = text;
                return;
            }
            if (w[0] == "pick" && w.Length >= 3)
            {
                var picker = Find<Picker>(Page, w[1]);
                var index = picker.Items.IndexOf(Rest(2));
                picker.SelectedIndex = index >= 0 ? index : throw new ScreenError("no item " + Rest(2));
                return;
            }
            throw new ScreenError("unknown command: " + line);
        }

        void Answer(bool yes)
        {
            AlertArguments alert;
            lock (alerts)
            {
                if (alerts.Count == 0)
                    throw new ScreenError("no alert");
                alert = alerts[0];
                alerts.RemoveAt(0);
            }
            alert.SetResult(yes && alert.Accept != null);
        }

        void Menu()
        {
            var md = shown.OfType<MasterDetailPage>().FirstOrDefault() ?? throw new ScreenError("no menu on this page");
            md.IsPresented = true;
        }

        /// <summary>Android's back button: the page on top first; unhandled, a modal page is popped, else the app closes.</summary>
        void Back()
        {
            var main = Application.MainPage;
            var modals = main.Navigation.ModalStack;
            if (modals.Count > 0)
            {
                if (!modals.Last().SendBackButtonPressed())
                    main.Navigation.PopModalAsync();
                return;
            }
            if (!main.SendBackButtonPressed())
                Close();
        }

        void Tap(string name)
        {
            if (Find<Button>(Page, name, false) is Button button)
            {
                Tap(button);
                return;
            }
            var item = shown.SelectMany(p => p.ToolbarItems).FirstOrDefault(t => t.Text == name || t.StyleId == name);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return;
            }
            var span = Elements(Page).OfType<Label>().Where(l => l.FormattedText != null)
                .SelectMany(l => l.FormattedText.Spans)
                .FirstOrDefault(s => s.GestureRecognizers.Count > 0 && (s.Text?.Trim() == name || s.StyleId == name));
            if (span == null)
                throw new ScreenError("nothing to tap named " + name);
            foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(null);
        }

        void Tap(Element cell, string name) => Tap(Find<Button>(cell, name));

        static void Tap(Button button)
        {
            // A tap on a disabled button is reported as an error here; on Android the tap is
            // simply ignored.
            if (!button.IsEnabled)
                throw new ScreenError("button " + Name(button) + " is disabled");
            ((IButtonController)button).SendClicked();
        }

        void Select(string list, int row)
        {
            Find<ListView>(Page, list).NotifyRowTapped(row - 1, CellOf(list, row));
        }

        Cell CellOf(string list, int row)
        {
            var cells = Cells(Find<ListView>(Page, list));
            return row >= 1 && row <= cells.Count ? cells[row - 1] : throw new ScreenError("no row " + row + " in " + list);
        }

        /// <summary>The list's rows as its renderer builds them: one cell a row of ItemsSource.</summary>
        static List<Cell> Cells(ListView view)
        {
            // Every row gets a cell on each call, while Android's list creates views only for the
            // rows on screen.
            var items = (view.ItemsSource ?? new object[0]).Cast<object>().ToList();
            var cells = new List<Cell>();
            for (var i = 0; i < items.Count; i++)
            {
                var cell = view.TemplatedItems.ActivateContent(i, items[i]);
                cell.Parent = view;
                cells.Add(cell);
            }
            return cells;
        }

        static InputView FindEntry(Element root, string name) =>
            Elements(root).OfType<InputView>().FirstOrDefault(v => v.StyleId == name) ?? throw new ScreenError("no entry named " + name);

        static T Find<T>(Element root, string name, bool required = true) where T : VisualElement
        {
            // A list built in code has no name: the screen calls it "list".
            var found = Elements(root).OfType<T>().FirstOrDefault(v => v.StyleId == name || (v is Button b && b.Text == name)
                || (v is ListView && string.IsNullOrEmpty(v.StyleId) && name == "list"));
            return found != null || !required ? found : throw new ScreenError("no " + typeof(T).Name + " named " + name);
        }

        /// <summary>The visible elements under root, in order; a cell's view stands for the cell.</summary>
        static IEnumerable<Element> Elements(Element root)
        {
            if (root == null || root is VisualElement v && !v.IsVisible)
                yield break;
            yield return root;
            var children = root is ViewCell cell ? new Element[] { cell.View } : root is ListView ? new Element[0]
                : (IEnumerable<Element>)((IElementController)root).LogicalChildren;
            foreach (var child in children.ToList())
                foreach (var e in Elements(child))
                    yield return e;
        }

        static string Name(Element e) => string.IsNullOrEmpty(e.StyleId) ? "" : e.StyleId + " ";

        /// <summary>The page on screen as text: title, toolbar, the visible views and list rows, the alert.</summary>
        public string Show()
        {
            string shows = null;
            Ui.Invoke(() => shows = Render());
            return shows;
        }

        string Render()
        {
            var text = new StringBuilder();
            var page = Page;
            if (page != null)
            {
                text.AppendLine("== " + page.GetType().Name + ": " + page.Title);
                foreach (var item in shown.SelectMany(p => p.ToolbarItems))
                    text.AppendLine("  toolbar " + item.Text);
                foreach (var line in Describe(page))
                    text.AppendLine("  " + line);
            }
            var alert = Alert;
            if (alert != null)
                text.AppendLine(alert);
            return text.ToString();
        }

        static IEnumerable<string> Describe(Element root)
        {
            foreach (var e in Elements(root))
            {
                switch (e)
                {
                    case Label label:
                        var spans = label.FormattedText?.Spans.Select(s => s.GestureRecognizers.Count > 0 ? "<" + s.Text + ">" : s.Text);
                        var words = spans != null ? string.Concat(spans) : label.Text;
                        if (!string.IsNullOrEmpty(words))
                            yield return words;
                        break;
                    case Entry entry:
                        yield return "entry " + Name(entry) + "\"" + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)
                            + "\" (" + entry.Placeholder + ")";
                        break;
                    case Editor editor:
                        yield return "editor " + Name(editor) + "\"" + editor.Text + "\" (" + editor.Placeholder + ")";
                        break;
                    case Button button:
                        yield return "button " + Name(button) + "[" + button.Text + "]" + (button.IsEnabled ? "" : " disabled");
                        break;
                    case Picker picker:
                        yield return "picker " + Name(picker) + picker.SelectedItem + " of " + string.Join("/", picker.Items);
                        break;
                    case ListView list:
                        yield return "list " + Name(list).Trim() + (list.IsRefreshing ? " (refreshing)" : "");
                        var row = 0;
                        foreach (var cell in Cells(list))
                            yield return "  " + ++row + ". " + string.Join(" | ", Describe(cell));
                        break;
                }
            }
        }

        static string Describe(AlertArguments alert) =>
            "ALERT " + alert.Title + ": " + alert.Message + " [" + string.Join("/", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]";

        class ScreenError : Exception
        {
            public ScreenError(string message) : base(message) { }
        }

        /// <summary>Console output, kept for the tests as well as printed.</summary>
        class Transcript : TextWriter
        {
            readonly TextWriter console;
            readonly StringBuilder kept = new StringBuilder();

            public Transcript(TextWriter console) => this.console = console;

            public override Encoding Encoding => console.Encoding;
            public string Text { get { lock (kept) return kept.ToString(); } }
            public int Length { get { lock (kept) return kept.Length; } }
            public void Clear() { lock (kept) kept.Clear(); }

            public override void Write(char value)
            {
                lock (kept) { kept.Append(value); console.Write(value); }
            }

            public override void Write(string value)
            {
                lock (kept) { kept.Append(value); console.Write(value); }
            }

            public override void Flush() => console.Flush();
        }
    }
}
