// Stand-in for the phone's touch screen, keyboard and hardware keys: each command raises what the real input would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using WindowsPhone.Host;

namespace Emulator
{
    class UsageException : Exception { public UsageException(string m) : base(m) { } }

    // The device: starts an app, runs commands on it and prints the screen after each. Console and library (tests) alike.
    public class Phone
    {
        readonly Queue<string> answers = new Queue<string>();
        readonly StringBuilder printed = new StringBuilder();
        TextReader input;
        bool echo;

        public PhoneApplicationFrame Frame { get; private set; }
        public bool Exited { get; private set; }
        // Everything the device and the app printed since the start.
        public string Printed { get { return printed.ToString(); } }

        // Without input (a test), dialogs take the queued answers (Answer) and throw when there is none.
        public Phone(TextReader input = null) { this.input = input; echo = input != null && Console.IsInputRedirected; }

        // Creates the app's App in the phone's culture, shows its frame on the manifest's start page and prints the screen.
        public string Start(Assembly app, string culture = "en-US", bool reset = false)
        {
            var ci = new CultureInfo(culture);
            ci.NumberFormat.NumberDecimalDigits = 2; // the phone's cultures (Windows data) give "F" two decimals; ICU gives three
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = ci;
            return Run(() =>
            {
                PhoneHost.Device = new Device(this);
                Dispatcher.Main.Reset();
                if (reset) PhoneHost.ResetStore();
                Type appType = app.GetTypes().Where(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract)
                    .OrderBy(t => t.Name == "App" ? 0 : 1).FirstOrDefault();
                if (appType == null) throw new UsageException("no Application class in " + app.GetName().Name);
                Dispatcher.Main.Attach();
                var a = (Application)Activator.CreateInstance(appType);
                a.Exit += (s, e) => Exited = true;
                Frame = PhoneUI.Start(a, new Uri("/" + StartPage(app), UriKind.Relative));
            });
        }

        // DefaultTask NavigationPage of Properties/WMAppManifest.xml, embedded or beside the project.
        static string StartPage(Assembly asm)
        {
            string name = asm.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("WMAppManifest.xml", StringComparison.OrdinalIgnoreCase));
            XDocument doc = null;
            if (name != null) using (Stream s = asm.GetManifestResourceStream(name)) doc = XDocument.Load(s);
            for (var dir = new FileInfo(asm.Location).Directory; doc == null && dir != null; dir = dir.Parent)
            {
                string f = Path.Combine(dir.FullName, "Properties", "WMAppManifest.xml");
                if (File.Exists(f)) doc = XDocument.Load(f);
            }
            XElement task = doc == null ? null : doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "DefaultTask");
            string page = task == null ? null : (string)task.Attribute("NavigationPage");
            return string.IsNullOrEmpty(page) ? "MainPage.xaml" : page.TrimStart('/');
        }

        // Queues the answer to a coming message box, prompt or photo chooser.
        public void Answer(string answer) { answers.Enqueue(answer); }

        // Runs one command and returns what it printed: the app's output, dialogs and the screen.
        public string Do(string command)
        {
            return Run(() => Execute(command.Trim()));
        }

        public DependencyObject Find(string address) { return Screen.Find(Page, address); }

        // The next answer: queued, else a line of input (its end ends the run).
        internal string Ask(string prompt)
        {
            string line;
            if (answers.Count > 0) { line = answers.Dequeue(); Console.WriteLine(prompt + "> " + line); return line.Trim(); }
            if (input == null) throw new InvalidOperationException("the device asks (" + prompt + ") and no answer is queued");
            if (!echo) Console.Write(prompt + "> ");
            line = input.ReadLine();
            if (line == null) { Console.WriteLine("(end of input)"); Console.Out.Flush(); Environment.Exit(0); }
            if (echo) Console.WriteLine(prompt + "> " + line);
            return line.Trim();
        }

        string Run(Action action)
        {
            TextWriter old = Console.Out;
            var tee = new Tee(input != null ? old : null);
            Console.SetOut(tee);
            try
            {
                if (Guard(action) && !Exited && Frame != null) Guard(Pump);
                else if (!Exited) return tee.Text;
                if (Exited) Console.WriteLine("(app closed)");
                else Show();
                return tee.Text;
            }
            finally
            {
                Console.SetOut(old);
                printed.Append(tee.Text);
            }
        }

        // Runs an action and prints its fault; false for a command the device cannot do (nothing changed).
        static bool Guard(Action action)
        {
            try { action(); }
            catch (UsageException ex) { Console.WriteLine("! " + ex.Message); return false; }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Console.WriteLine("! " + ex.GetType().Name + ": " + ex.Message);
                Console.Error.WriteLine(ex);
            }
            return true;
        }

        DependencyObject Page { get { return Frame == null ? null : Frame.Content as DependencyObject; } }

        // Runs the queued work and the layout until both are quiet.
        void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                int n = Dispatcher.Main.ProcessQueue();
                Frame.UpdateLayout();
                if (n == 0 && Dispatcher.Main.ProcessQueue() == 0) break;
            }
        }

        void Show()
        {
            Console.WriteLine("---- " + (Page == null ? "(no page)" : Frame.CurrentSource == null ? Page.GetType().Name : Frame.CurrentSource.OriginalString));
            if (Page != null) Console.Write(Screen.Print(Page));
            object bar = Screen.P(Page, "ApplicationBar");
            if (bar != null && !false.Equals(Screen.P(bar, "IsVisible")))
            {
                string b = string.Join(" ", Bar(bar, "Buttons").Select(x => "[" + Screen.P(x, "Text") + "]"));
                string m = string.Join(", ", Bar(bar, "MenuItems").Select(x => Screen.P(x, "Text")));
                Console.WriteLine("appbar: " + b + (m == "" ? "" : "  menu: " + m));
            }
            Console.WriteLine("----");
        }

        static object[] Bar(object bar, string list) { var l = Screen.P(bar, list) as IEnumerable; return l == null ? new object[0] : l.Cast<object>().ToArray(); }

        void Execute(string line)
        {
            string[] w = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string cmd = w[0], arg = w.Length > 1 ? w[1] : null, rest = w.Length > 2 ? w[2] : null;
            switch (cmd)
            {
                case "show": return;
                case "tap": case "check": Tap(El(arg)); return;
                case "doubletap": { UIElement e = El(arg); Tap(e); InputHost.MouseLeftButtonDown(e); InputHost.MouseLeftButtonUp(e); InputHost.DoubleTap(e); return; }
                case "hold": { UIElement e = El(arg); InputHost.MouseLeftButtonDown(e); InputHost.Hold(e); InputHost.MouseLeftButtonUp(e); return; }
                case "type": TypeText(El(arg), rest ?? ""); return;
                case "select": Select(El(arg), int.Parse(rest)); return;
                case "focus": Focus(El(arg)); return;
                case "blur": InputHost.Blur(); return;
                case "scroll": Scroll(El(arg), double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); return;
                case "pinch": InputHost.Manipulate(El(arg), double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture), new Point()); return;
                case "appbar": AppBar(line.Substring(6).Trim()); return;
                case "menu": Menu(El(arg), rest); return;
                case "back": Back(); return;
                case "wait": Wait(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); return;
                default: throw new UsageException("commands: tap doubletap hold type select check appbar menu focus blur scroll pinch back wait show quit");
            }
        }

        UIElement El(string address)
        {
            if (address == null) throw new UsageException("which element?");
            var e = Screen.Find(Page, address) as UIElement;
            if (e == null) throw new UsageException(address + " is not an element");
            for (var u = e; u != null; u = System.Windows.Media.VisualTreeHelper.GetParent(u) as UIElement)
                if (!u.IsHitTestVisible) throw new UsageException(address + " does not take touch");
            return e;
        }

        static void Tap(UIElement e) { InputHost.Touch(e); }

        static void Focus(UIElement e)
        {
            var c = e as Control;
            if (c == null || !InputHost.Focus(c)) throw new UsageException("cannot focus " + e.GetType().Name);
        }

        // A tap on the box focuses it; the typed text replaces its text. A trailing \n presses Enter.
        static void TypeText(UIElement e, string text)
        {
            bool enter = text.EndsWith("\\n");
            if (enter) text = text.Substring(0, text.Length - 2);
            if (FocusManager.GetFocusedElement() != e) { Tap(e); if (FocusManager.GetFocusedElement() != e) Focus(e); }
            var box = e as TextBox;
            if (box == null) throw new UsageException(e.GetType().Name + " takes no text");
            if (!InputHost.Type(box, text)) throw new UsageException("read-only");
            if (enter) { InputHost.KeyDown(e, Key.Enter); InputHost.KeyUp(e, Key.Enter); }
        }

        // An index outside the items is refused.
        static void Select(UIElement e, int index)
        {
            object ds = Screen.P(e, "DataSource");
            IList items = ds == null ? Screen.Items(e) : (Screen.P(ds, "Items") as IEnumerable)?.Cast<object>().ToList();
            if (items != null && (index < 0 || index >= items.Count)) throw new UsageException("no item " + index + ": the list has " + items.Count + " items");
            if (ds != null)
            {
                // A looping selector: the index-th of the data source's Items when it has them, else index steps on.
                if (items == null) PhoneUI.Spin((LoopingSelector)e, index);
                else ds.GetType().GetProperty("SelectedItem").SetValue(ds, items[index]);
                return;
            }
            PropertyInfo p = e.GetType().GetProperty("SelectedIndex");
            if (p != null && p.CanWrite) { p.SetValue(e, index); return; }
            e.GetType().GetProperty("SelectedItem").SetValue(e, items[index]);
        }

        static void Scroll(UIElement e, double offset)
        {
            object sv = e is ScrollViewer ? e : Descendant(e, x => x is ScrollViewer);
            if (sv == null) throw new UsageException("nothing scrolls in " + e.GetType().Name);
            ((ScrollViewer)sv).ScrollToVerticalOffset(offset);
        }

        static DependencyObject Descendant(DependencyObject o, Func<DependencyObject, bool> f)
        {
            foreach (DependencyObject c in Screen.Children(o)) { if (f(c)) return c; var d = Descendant(c, f); if (d != null) return d; }
            return null;
        }

        static void AppBar(string text)
        {
            if (!PhoneUI.ClickAppBar(text)) throw new UsageException("no enabled app bar button or menu item " + text);
        }

        // The context menu of an element (or of one inside it) opens on Hold; the tap on an item clicks it.
        static void Menu(UIElement e, string header)
        {
            InputHost.MouseLeftButtonDown(e); InputHost.Hold(e); InputHost.MouseLeftButtonUp(e);
            ContextMenu m = PhoneUI.OpenContextMenu(e);
            if (m == null) throw new UsageException("no context menu on " + e.GetType().Name);
            if (!PhoneUI.ClickMenuItem(e, header)) throw new UsageException("menu items: " + string.Join(", ", m.Items.OfType<MenuItem>().Select(i => i.Header)));
        }

        // The hardware Back key: the page may cancel it; else the frame goes back, or the app is left.
        static void Back()
        {
            if (!PhoneUI.Back()) Console.WriteLine("(back: left the app)");
        }

        void Wait(double seconds)
        {
            Dispatcher.Main.WaitAndProcess(TimeSpan.FromMilliseconds(Math.Min(seconds * 1000, 500)));
            Dispatcher.Main.AdvanceTime(TimeSpan.FromSeconds(seconds));
        }
    }
}

namespace Emulator
{
    // Keeps what is written, and passes it on to the console when there is one.
    class Tee : TextWriter
    {
        readonly StringBuilder sb = new StringBuilder();
        readonly TextWriter echo;
        public Tee(TextWriter echo) { this.echo = echo; }
        public string Text { get { return sb.ToString(); } }
        public override Encoding Encoding { get { return Encoding.UTF8; } }
        public override void Write(char c) { sb.Append(c); if (echo != null) echo.Write(c); }
        public override void Write(string s) { sb.Append(s); if (echo != null) echo.Write(s); }
        public override void Flush() { if (echo != null) echo.Flush(); }
    }
}
