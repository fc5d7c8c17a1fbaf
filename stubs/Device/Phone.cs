// Stand-in for a phone and the Xamarin.Forms platform part that runs on it (what Forms.Init and
// the renderers do there): it serves Device.PlatformServices, keeps Application.Properties in a
// file of the app's data folder, answers alerts and action sheets, lays the shown page out on a
// 360 x 640 screen and runs the app from typed commands, printing the screen as text after each.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInDevice
{
    public static class Phone
    {
        private static readonly Rectangle Screen = new Rectangle(0, 0, 360, 640);
        private static readonly MainThread UIThread = new MainThread();
        // Open alerts (AlertArguments) and action sheets (ActionSheetArguments), oldest first.
        private static readonly List<object> Dialogs = new List<object>();
        private static Application App;
        private static bool IsReady;

        /// <summary>
        /// The platform side of effects, which the app registers: the element that carries the
        /// effect, the effect, the action (Pressed, Moved, Released or Cancelled), the finger's id
        /// and where it is, in units of that element.
        /// </summary>
        public static Action<Element, Effect, string, long, Point> Touched;

        public static void Ready()
        {
            SynchronizationContext.SetSynchronizationContext(UIThread);
            if (IsReady) return;
            IsReady = true;
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            // Alerts and action sheets are only queued here, not drawn as native dialogs as on a
            // phone, and the page's awaited task stays pending until Answer sets its result.
            MessagingCenter.Subscribe<Page, AlertArguments>(UIThread, Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(UIThread, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
        }

        public static void Start(Application app)
        {
            App = app;
            Dialogs.Clear();
            app.SendStart();
            Settle();
        }

        /// <summary>
        /// Runs the commands, one a line, until the input ends. An exception that escapes the app
        /// ends the run with its message and exit code 1, as a crash would.
        /// </summary>
        public static int Run(TextReader input)
        {
            try
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                        Execute(line);
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The app stopped: " + e.Message);
                return 1;
            }
        }

        public static void Execute(string line)
        {
            SynchronizationContext.SetSynchronizationContext(UIThread);
            string[] words = line.TrimStart().Split(' ', 2);
            // The last argument takes the rest of the line; a missing one is null.
            string[] Args(int count)
            {
                string[] args = (words.Length > 1 ? words[1] : "").Split(' ', count);
                Array.Resize(ref args, count);
                return args;
            }

            // A command other than show and answer closes the open dialogs first, as a tap beside them does.
            if (words[0] != "show" && words[0] != "answer")
            {
                while (Dialogs.Count > 0)
                {
                    Answer(null);
                    Settle();
                }
            }

            string[] a;
            switch (words[0])
            {
                case "show":
                    break;
                case "type":
                    a = Args(2);
                    if (Find<Entry>(a[0]) is Entry entry) entry.Text = a[1] ?? "";
                    break;
                case "pick":
                    a = Args(2);
                    if (Find<Picker>(a[0]) is Picker picker)
                    {
                        if (picker.Items.Contains(a[1])) picker.SelectedItem = a[1];
                        else Console.WriteLine($"No item {a[1]} in {a[0]}.");
                    }
                    break;
                case "click":
                    Find<Button>(Args(1)[0])?.SendClicked();
                    break;
                case "select":
                    a = Args(2);
                    if (Find<ListView>(a[0]) is ListView list)
                    {
                        Cell[] cells = Cells(list).ToArray();
                        int index = Array.FindIndex(cells, cell => ShownText(cell) == a[1]);
                        if (index >= 0) list.NotifyRowTapped(index, cells[index]);
                        else Console.WriteLine($"No item {a[1]} in {a[0]}.");
                    }
                    break;
                case "tap":
                    a = Args(1);
                    View tapped = Tree(Shown(), true).OfType<View>().FirstOrDefault(view => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && ShownText(view) == a[0]);
                    if (tapped == null) Console.WriteLine($"Nothing that shows {a[0]} takes a tap.");
                    else foreach (TapGestureRecognizer recognizer in tapped.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        recognizer.SendTapped(tapped);
                    break;
                case "touch":
                    a = Args(4);
                    VisualElement touched = Tree(Shown(), true).OfType<VisualElement>().FirstOrDefault(element => element.Effects.Count > 0);
                    if (!new[] { "Pressed", "Moved", "Released", "Cancelled" }.Contains(a[0]) || !long.TryParse(a[1], out long id)
                        || !double.TryParse(a[2], out double x) || !double.TryParse(a[3], out double y))
                        Console.WriteLine("A touch is: touch Pressed|Moved|Released|Cancelled ID X Y");
                    else if (touched == null)
                        Console.WriteLine("Nothing on the screen takes touches.");
                    else
                        foreach (Effect effect in touched.Effects) Touched?.Invoke(touched, effect, a[0], id, new Point(x, y));
                    break;
                case "answer":
                    a = Args(1);
                    if (Dialogs.Count == 0) Console.WriteLine("No dialog is open.");
                    else Answer(a[0] == "" ? null : a[0]);
                    break;
                case "menu":
                    if (App.MainPage is FlyoutPage flyout) flyout.IsPresented = true;
                    else Console.WriteLine("This app has no menu.");
                    break;
                case "back":
                    App.MainPage.SendBackButtonPressed();
                    break;
                default:
                    Console.WriteLine($"Unknown command {words[0]}.");
                    break;
            }
            Settle();
            Print();
        }

        /// <summary>
        /// Presses a button of the oldest open dialog; null dismisses it.
        /// </summary>
        private static void Answer(string button)
        {
            object dialog = Dialogs[0];
            if (button != null && !Buttons(dialog).Contains(button))
            {
                Console.WriteLine($"No button {button} on the dialog.");
                return;
            }
            Dialogs.RemoveAt(0);
            if (dialog is AlertArguments alert) alert.SetResult(button != null && button == alert.Accept);
            else if (dialog is ActionSheetArguments sheet) sheet.SetResult(button ?? sheet.Cancel);
        }

        private static IEnumerable<string> Buttons(object dialog)
        {
            IEnumerable<string> buttons = dialog is ActionSheetArguments sheet
                ? new[] { sheet.Destruction }.Concat(sheet.Buttons).Concat(new[] { sheet.Cancel })
                : new[] { ((AlertArguments)dialog).Accept, ((AlertArguments)dialog).Cancel };
            return buttons.Where(button => button != null);
        }

        /// <summary>
        /// Runs the work posted to the main thread, enables every element as its renderer would
        /// and lays the shown page out, until nothing more is posted.
        /// </summary>
        private static void Settle()
        {
            do
            {
                UIThread.Pump();
                foreach (VisualElement element in Tree(App.MainPage).OfType<VisualElement>())
                    element.IsPlatformEnabled = true;
                Page page = Shown();
                page.Layout(Screen);
                page.ForceLayout();
            } while (UIThread.HasWork);
        }

        private static Page Shown()
        {
            Page page = App.MainPage;
            while (true)
            {
                if (page is FlyoutPage flyout) page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                else if (page is NavigationPage navigation) page = navigation.CurrentPage;
                else return page;
            }
        }

        private static IEnumerable<Element> Tree(Element element, bool visibleOnly = false)
        {
            if (visibleOnly && element is VisualElement visual && !visual.IsVisible) yield break;
            yield return element;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                foreach (Element descendant in Tree(child, visibleOnly))
                    yield return descendant;
        }

        /// <summary>
        /// The visible element of the shown page that x:Name named so; the screen says when there is none.
        /// </summary>
        private static T Find<T>(string name) where T : Element
        {
            T found = Tree(Shown(), true).OfType<T>().FirstOrDefault(element => element.StyleId == name);
            if (found == null) Console.WriteLine($"Nothing named {name} on the screen.");
            return found;
        }

        private static IEnumerable<Cell> Cells(ListView list)
        {
            ITemplatedItemsList<Cell> items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return Enumerable.Range(0, items.Count).Select(i => items[i]);
        }

        private static string ShownText(Cell cell)
        {
            return cell is TextCell text ? text.Text : string.Join(" ", Tree(((ViewCell)cell).View).Select(ShownText).Where(shown => shown != null));
        }

        private static Color TextColor(Cell cell)
        {
            return cell is TextCell text ? text.TextColor : Tree(((ViewCell)cell).View).OfType<Label>().First().TextColor;
        }

        private static string ShownText(Element element)
        {
            return element is Label label ? label.Text : Path.GetFileNameWithoutExtension(((element as Image)?.Source as FileImageSource)?.File);
        }

        private static void Print()
        {
            Page page = Shown();
            Console.WriteLine($"== {page.GetType().Name}: {page.Title}");
            foreach (Element element in Tree(page, true))
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text):
                        Console.WriteLine(label.Text);
                        break;
                    case Entry entry:
                        Console.WriteLine($"[{entry.StyleId}] {entry.Text}");
                        break;
                    case Picker picker:
                        Console.WriteLine($"[{picker.StyleId}] {picker.SelectedItem}");
                        break;
                    case Button button:
                        Console.WriteLine($"[{button.StyleId}] {button.Text}{(button.IsEnabled ? "" : " (disabled)")}");
                        break;
                    case ListView list:
                        Console.WriteLine($"[{list.StyleId}]");
                        // The selected item is marked with >.
                        foreach (Cell cell in Cells(list))
                            Console.WriteLine($"{(list.SelectedItem != null && cell.BindingContext == list.SelectedItem ? ">" : " ")} {ShownText(cell)}{(TextColor(cell).IsDefault ? "" : " " + TextColor(cell).ToHex())}");
                        break;
                    case Image image when image.Source is FileImageSource file:
                        Console.WriteLine(Path.GetFileName(file.File));
                        break;
                    case SKCanvasView canvas:
                        Console.WriteLine($"[{canvas.StyleId}] canvas {canvas.Width:0}x{canvas.Height:0}");
                        break;
                    case WebView web when web.Source is HtmlWebViewSource html:
                        Console.WriteLine($"[{web.StyleId}] {html.BaseUrl}");
                        Console.WriteLine(html.Html?.TrimEnd());
                        break;
                }
            }
            foreach (object dialog in Dialogs)
            {
                string buttons = $"[{string.Join(", ", Buttons(dialog))}]";
                if (dialog is AlertArguments alert) Console.WriteLine($"ALERT {alert.Title}: {alert.Message} {buttons}");
                else Console.WriteLine($"SHEET {((ActionSheetArguments)dialog).Title} {buttons}");
            }
        }

        private class MainThread : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> Work = new ConcurrentQueue<Action>();

            public bool HasWork => !Work.IsEmpty;

            /// <summary>
            /// Posted work waits in the queue until Pump runs it on the pumping thread, whereas the
            /// base SynchronizationContext hands it to the thread pool.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state) => Work.Enqueue(() => callback(state));

            public override void Send(SendOrPostCallback callback, object state) => callback(state);

            public void Pump()
            {
                while (Work.TryDequeue(out Action action)) action();
            }
        }

        private class PlatformServices : IPlatformServices
        {
            /// <summary>
            /// This is always false here, from any thread, whereas a phone's platform answers true
            /// off its UI thread.
            /// </summary>
            public bool IsInvokeRequired => false;

            public string RuntimePlatform => "StandInPhone";

            /// <summary>
            /// This is always Light here, whereas a phone reports the system's current light or
            /// dark theme.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            /// <summary>
            /// The action waits until Settle pumps the queue after the current command, whereas a
            /// phone's UI loop runs it on its own.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => UIThread.Post(state => action(), null);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            /// <summary>
            /// Every NamedSize gives 14 here, whereas a phone's platform gives different sizes for
            /// Micro, Small, Medium and Large.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// Text takes 0.6 of its font size a character and 1.3 a line, on one line; any other
            /// view asks for 40 x 40 and its layout stretches it.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                (string text, double fontSize) = view is Label label ? (label.Text, label.FontSize)
                    : view is Button button ? (button.Text, button.FontSize) : (null, 0);
                return new SizeRequest(text == null ? new Size(40, 40) : new Size(text.Length * fontSize * 0.6, fontSize * 1.3));
            }

            // Neither the app nor Xamarin.Forms calls these on this device.
            public Ticker CreateTicker() => throw new NotSupportedException();

            public string GetHash(string input) => throw new NotSupportedException();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => throw new NotSupportedException();

            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

            public void QuitApplication() => throw new NotSupportedException();
        }

        private class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// This gives an empty dictionary, whereas a phone's platform fills it with the
            /// Device.Styles text styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Application.Properties, kept between runs in the app's data folder as a phone keeps them.
        /// </summary>
        private class PropertiesFile : IDeserializer
        {
            private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            /// <summary>
            /// The properties go to a plain XML file here, whereas Xamarin.Forms on a phone keeps
            /// them in the app's isolated storage.
            /// </summary>
            private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "Properties.xml");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(FilePath)) return Task.FromResult<IDictionary<string, object>>(null);
                using (FileStream stream = File.OpenRead(FilePath))
                    return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                using (FileStream stream = File.Create(FilePath))
                    Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                return Task.CompletedTask;
            }
        }
    }
}
