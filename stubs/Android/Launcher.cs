// The launcher that plays Android for the head, and its text host: it creates the head's [Application] and its
// MainLauncher activity, runs one main loop, prints the current page and takes input lines (see the README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Runtime;
using Xamarin.Forms;

namespace Stubs
{
    /// <summary>The main thread's looper: posted work runs one item at a time on the thread that pumps it.</summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object state)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

        public static MainLoop Instance { get; private set; } = new MainLoop();
        public Thread Thread { get; private set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        /// <summary>Runs posted work, and after each item the given step, until none has come for idle milliseconds.</summary>
        public void RunUntilIdle(int idle, Action afterEach)
        {
            Thread = Thread.CurrentThread;
            var outer = SynchronizationContext.Current;
            SetSynchronizationContext(this);
            try
            {
                // Unlike Android's looper, which runs for the life of the process, this loop
                // returns once no work arrives for idle milliseconds, and that is how each Run
                // ends.
                while (queue.TryTake(out var item, idle))
                {
                    // A failing item is printed and the loop carries on, where an unhandled
                    // exception on Android's main thread would end the app.
                    try
                    {
                        item.callback(item.state);
                        afterEach();
                    }
                    catch (Exception e) { Console.WriteLine("Unhandled: " + e); }
                }
            }
            finally { SetSynchronizationContext(outer); }
        }

        internal static void Reset() => Instance = new MainLoop();
    }

    public class Launcher
    {
        const int IdleMilliseconds = 1000;
        readonly List<(string line, string text, Action tap)> controls = new List<(string, string, Action)>();
        readonly List<InputView> fields = new List<InputView>();
        readonly Dictionary<ItemsView, List<View>> rows = new Dictionary<ItemsView, List<View>>();

        /// <summary>What the last printed page showed.</summary>
        public string Screen { get; private set; }

        public static Launcher Start(Assembly head)
        {
            MainLoop.Reset();
            var launcher = new Launcher();
            launcher.Run(() =>
            {
                var types = head.GetTypes();
                var application = (Android.App.Application)Activator.CreateInstance(
                    types.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
                var activity = (Activity)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
                activity.PerformCreate(null);
                // Only OnCreate and OnStart run here, while Android would go on to call OnResume
                // on the activity.
                activity.PerformStart();
            });
            return launcher;
        }

        public static void Main(Assembly head, TextReader input)
        {
            var launcher = Start(head);
            string line;
            while ((line = input.ReadLine()) != null)
                if (line.Trim().Length > 0)
                    launcher.Input(line);
        }

        /// <summary>Takes one input line: tap TEXT, type N TEXT, go ROUTE or back.</summary>
        public void Input(string line)
        {
            Console.WriteLine("> " + line);
            var words = line.Split(new[] { ' ' }, 2);
            var argument = words.Length > 1 ? words[1] : "";
            var shell = Shell.Current;
            Run(() =>
            {
                switch (words[0])
                {
                    case "tap":
                        var control = controls.FirstOrDefault(c => c.text == argument);
                        if (control.tap != null) control.tap();
                        else Console.WriteLine(control.line == null ? $"Nothing to tap named {argument}" : control.line + " is not tapped");
                        break;
                    case "type":
                        var parts = argument.Split(new[] { ' ' }, 2);
                        fields[int.Parse(parts[0]) - 1].Text = parts.Length > 1 ? parts[1] : "";
                        break;
                    case "go":
                        _ = shell.GoToAsync(argument);
                        break;
                    case "back":
                        shell.SendBackButtonPressed();
                        break;
                    default:
                        Console.WriteLine("Input lines: tap TEXT, type N TEXT, go ROUTE, back");
                        break;
                }
            });
        }

        void Run(Action action)
        {
            MainLoop.Instance.Post(_ => action(), null);
            MainLoop.Instance.RunUntilIdle(IdleMilliseconds, () => CurrentContent(Shell.Current));
            Print();
        }

        /// <summary>Makes the current tab's page where Shell has not yet, as a renderer asks for it.</summary>
        static Page CurrentContent(Shell shell) =>
            shell == null ? null : ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();

        /// <summary>Shows the current page as a renderer would.</summary>
        void Print()
        {
            controls.Clear();
            fields.Clear();
            var shell = Shell.Current;
            var section = shell.CurrentItem.CurrentItem;
            var page = section.Stack.LastOrDefault() ?? CurrentContent(shell);
            var screen = new StringBuilder($"== {page.Title} ==\nTabs:");
            foreach (var tab in shell.CurrentItem.Items)
            {
                screen.Append(tab == section ? $" [{tab.Title}]" : $" {tab.Title}");
                Show("Tab", tab.Title, () => shell.CurrentItem.CurrentItem = tab);
            }
            screen.AppendLine();
            Describe(page);
            foreach (var control in controls.Skip(shell.CurrentItem.Items.Count))
                screen.AppendLine(control.line);
            Screen = screen.ToString();
            Console.Write(Screen);
        }

        /// <summary>
        /// Only labels, buttons, file images, input views and items views become printed controls,
        /// and any other view shows only through its logical children, while a renderer draws every
        /// view.
        /// </summary>
        void Describe(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            switch (element)
            {
                case Label label:
                    Show("Label", label.Text, tap == null ? null : () => tap.SendTapped(label));
                    return;
                case Button button:
                    Show("Button", button.Text, button.IsEnabled ? button.SendClicked : null, button.IsEnabled ? "" : " (disabled)");
                    return;
                case Image image when image.Source is FileImageSource file:
                    Show("Image", file.File);
                    return;
                case InputView field:
                    fields.Add(field);
                    Show("Field " + fields.Count, field.Text);
                    return;
                case ItemsView items:
                    foreach (var row in MakeRows(items))
                    {
                        var rowTap = row.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                        var text = string.Join(" ", Labels(row).Select(l => l.Text));
                        Show("Row", text, rowTap == null ? null : () => rowTap.SendTapped(row));
                    }
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Describe(child);
        }

        void Show(string kind, string text, Action tap = null, string note = "") => controls.Add(($"{kind}: {text}{note}", text, tap));

        static IEnumerable<Label> Labels(Element element) =>
            element is Label label ? new[] { label } : ((IElementController)element).LogicalChildren.SelectMany(Labels);

        /// <summary>One row a item of ItemsSource, made from ItemTemplate and added to the view as its logical child.</summary>
        List<View> MakeRows(ItemsView items)
        {
            if (rows.TryGetValue(items, out var old))
                old.ForEach(items.RemoveLogicalChild);
            // Each print builds fresh rows for every item and drops the previous ones, with none
            // of the view recycling an Android list does.
            var made = (items.ItemsSource ?? new object[0]).Cast<object>().Select(item =>
            {
                var row = (View)items.ItemTemplate.CreateContent();
                row.BindingContext = item;
                items.AddLogicalChild(row);
                return row;
            }).ToList();
            return rows[items] = made;
        }
    }
}
