using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Jalvalia.Host;
using Jalvalia.Server;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalvalia.Tests
{
    /// <summary>
    /// Starts the app on the phone stand-in, as the program does, with a fresh data folder; the
    /// dialogs' answers are scripted and what the phone prints is kept.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        readonly TextWriter writer;
        readonly TextWriter originalOut = Console.Out;
        readonly TextReader originalIn = Console.In;

        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "jalvalia-tests", Guid.NewGuid().ToString("N"));

        public App App { get; private set; }

        /// <summary>
        /// The backend stand-in runs in the test process on a free loopback port, for the whole
        /// run; the app's addresses point at it before any of its code runs.
        /// </summary>
        [ModuleInitializer]
        internal static void StartBackend()
        {
            var backend = Backend.Create("http://127.0.0.1:0");
            backend.StartAsync().GetAwaiter().GetResult();
            var address = backend.Urls.First();
            Environment.SetEnvironmentVariable("JALVALIA_BASE_URI", address);
            Environment.SetEnvironmentVariable("JALVALIA_PARTNER_URI", address);
            Environment.SetEnvironmentVariable("JALVALIA_YOUTUBE_URI", address + "/youtube/v3");
        }

        public TestPhone(params string[] answers)
        {
            Answer(answers);
            writer = TextWriter.Synchronized(output);
            Console.SetOut(writer);
        }

        /// <summary>
        /// The lines the next dialogs read; after them, every dialog takes its cancel choice.
        /// </summary>
        public void Answer(params string[] answers) => Console.SetIn(new StringReader(string.Join("\n", answers)));

        public TestPhone Start()
        {
            App = Phone.Start(DataFolder);
            return this;
        }

        /// <summary>
        /// What the phone and the backend printed so far; the writer's lock keeps out writes.
        /// </summary>
        public string Output
        {
            get { lock (writer) return output.ToString(); }
        }

        /// <summary>
        /// Starts signed in as the customer, as after a sign-in: the app shows Welcome.
        /// </summary>
        public static TestPhone SignedIn(Customer customer, params string[] answers) => StartSignedIn(customer, "", answers);

        /// <summary>
        /// Starts signed in as the customer with an address at 12 Park Road, Pune 411001.
        /// </summary>
        public static TestPhone SignedInWithAddress(Customer customer, params string[] answers) =>
            StartSignedIn(customer, customer.AddAddress("12 Park Road", "411001"), answers);

        static TestPhone StartSignedIn(Customer customer, string pinCodeId, string[] answers)
        {
            var phone = new TestPhone(answers);
            customer.StoreSignIn(phone.DataFolder, pinCodeId);
            phone.Start().Shows<Jalvalia.Views.WelcomeView>();
            return phone;
        }

        /// <summary>
        /// Waits for the page the user sees to be a T, and returns it.
        /// </summary>
        public T Shows<T>() where T : Page
        {
            Assert.True(Phone.WaitFor(() => Phone.CurrentPage is T), $"expected {typeof(T).Name}, at {Phone.CurrentPage?.GetType().Name}\n{Output}");
            return (T)Phone.CurrentPage;
        }

        /// <summary>
        /// Waits for the phone to print the text (a page, dialog, toast or launch).
        /// </summary>
        public void Printed(string text) =>
            Assert.True(Phone.WaitFor(() => Output.Contains(text)), $"expected \"{text}\", at {Phone.CurrentPage?.GetType().Name}, in\n{Output}");

        public TViewModel ViewModel<TViewModel>() => Phone.MainThread.Invoke(() => (TViewModel)Phone.CurrentPage.BindingContext);

        /// <summary>
        /// The last one-time code the backend sent to this mobile number.
        /// </summary>
        public string CodeSentTo(string mobile)
        {
            Printed($"to {mobile}: ");
            return Regex.Matches(Output, $@"to {mobile}: (\d{{6}})").Last().Groups[1].Value;
        }

        /// <summary>
        /// Waits until no loading mask covers the screen, then does what the finger does, on the
        /// main thread.
        /// </summary>
        static void Touch(Action action)
        {
            Assert.True(Phone.WaitFor(() => !Jalvalia.Stubs.Prompt.Masked), "the loading mask stays up");
            Phone.MainThread.Invoke(action);
        }

        /// <summary>
        /// Taps what shows the text on the current page: a toolbar item or button, else the label,
        /// span, entry or image (by its file) whose own tap recognizer, or the nearest one around
        /// it, takes the tap.
        /// </summary>
        public void Tap(string text) => Touch(() =>
        {
            var page = Phone.CurrentPage;
            var item = page.ToolbarItems.FirstOrDefault(t => t.Text == text);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return;
            }
            var headers = page.Descendants().OfType<ListView>().Select(l => l.Header).OfType<Element>();
            TapWithin(new[] { page }.Concat(headers), text, page.GetType().Name);
        });

        /// <summary>
        /// Taps what shows the text in the row of the named list that holds the item.
        /// </summary>
        public void TapInRow(string listName, Func<object, bool> which, string text)
        {
            var list = ListHolding(listName, which);
            Touch(() => TapWithin(new Element[] { ((ViewCell)RowOf(list, Items(list).First(which))).View }, text, listName));
        }

        /// <summary>
        /// Taps what shows the text in the header of the named list's group that such an item
        /// heads.
        /// </summary>
        public void TapInGroupHeader(string listName, Func<object, bool> whichGroup, string text)
        {
            ListView list = null;
            Assert.True(Phone.WaitFor(() => (list = Phone.CurrentPage.FindByName<ListView>(listName))?.ItemsSource?.Cast<object>().Any(whichGroup) == true),
                $"no such group in {listName}\n{Output}");
            Touch(() =>
            {
                var index = list.ItemsSource.Cast<object>().ToList().FindIndex(g => whichGroup(g));
                var header = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems.GetGroup(index).HeaderContent;
                TapWithin(new Element[] { header.View }, text, listName);
            });
        }

        /// <summary>
        /// The texts the row of the named list that holds such an item shows.
        /// </summary>
        public string[] RowTexts(string listName, Func<object, bool> which)
        {
            var list = ListHolding(listName, which);
            return Phone.MainThread.Invoke(() => ((ViewCell)RowOf(list, Items(list).First(which))).View
                .Descendants().OfType<Label>().Select(l => l.Text).Where(t => t != null).ToArray());
        }

        /// <summary>
        /// The items of a list, group by group when it is grouped.
        /// </summary>
        static System.Collections.Generic.IEnumerable<object> Items(ListView list) => list.IsGroupingEnabled
            ? list.ItemsSource.Cast<System.Collections.IEnumerable>().SelectMany(g => g.Cast<object>())
            : list.ItemsSource.Cast<object>();

        static Cell RowOf(ListView list, object item)
        {
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var (group, index) = rows.GetGroupAndIndexOfItem(item);
            return list.IsGroupingEnabled ? rows.GetGroup(group)[index] : rows[index];
        }

        static void TapWithin(System.Collections.Generic.IEnumerable<Element> roots, string text, string where)
        {
            var elements = roots.SelectMany(r => new[] { r }.Concat(r.Descendants())).ToList();
            var button = elements.OfType<Button>().FirstOrDefault(b => b.Text == text && b.IsEnabled);
            if (button != null)
            {
                ((IButtonController)button).SendClicked();
                return;
            }
            foreach (var shown in elements.OfType<View>())
            {
                var label = shown as Label;
                var span = label?.FormattedText?.Spans.FirstOrDefault(sp => sp.Text == text);
                if (label?.Text != text && span == null && (shown as Entry)?.Text != text
                    && ((shown as Image)?.Source as FileImageSource)?.File != text)
                    continue;
                var tap = span?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                Element view = shown;
                while (tap == null && view is View v)
                {
                    tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    view = tap == null ? v.Parent : v;
                }
                if (tap != null)
                {
                    tap.SendTapped((View)view);
                    return;
                }
            }
            throw new InvalidOperationException($"nothing to tap shows \"{text}\" on {where}");
        }

        /// <summary>
        /// Types into the entry with this name or placeholder as a user does: focus it, type,
        /// leave it.
        /// </summary>
        public void Type(string entryName, string text) => Touch(() =>
        {
            var entry = Phone.CurrentPage.FindByName<InputView>(entryName)
                ?? Phone.CurrentPage.Descendants().OfType<InputView>().First(e => e.Placeholder == entryName);
            entry.Focus();
            entry.Text = text;
            entry.Unfocus();
        });

        /// <summary>
        /// Picks the item in the named list, as a tap on its row does.
        /// </summary>
        public void Pick(string listName, Func<object, bool> which)
        {
            var list = ListHolding(listName, which);
            Touch(() => list.SelectedItem = Items(list).First(which));
        }

        /// <summary>
        /// Chooses the text in the picker with this title.
        /// </summary>
        public void Choose(string pickerTitle, string text) => Touch(() =>
        {
            var picker = Phone.CurrentPage.Descendants().OfType<Picker>().First(p => p.Title == pickerTitle);
            picker.SelectedIndex = picker.Items.IndexOf(text);
        });

        /// <summary>
        /// Scrolls the named list until the row of the item appears.
        /// </summary>
        public void ScrollTo(string listName, Func<object, bool> which)
        {
            var list = ListHolding(listName, which);
            Touch(() => list.SendCellAppearing(RowOf(list, Items(list).First(which))));
        }

        /// <summary>
        /// Pulls the named list down to refresh it.
        /// </summary>
        public void PullToRefresh(string listName) => Touch(() => Phone.CurrentPage.FindByName<ListView>(listName).SendRefreshing());

        /// <summary>
        /// Waits for the named list of the current page to hold such an item.
        /// </summary>
        ListView ListHolding(string listName, Func<object, bool> which)
        {
            ListView list = null;
            Assert.True(Phone.WaitFor(() => (list = Phone.CurrentPage.FindByName<ListView>(listName))?.ItemsSource != null && Items(list).Any(which)),
                $"nothing such in {listName}\n{Output}");
            return list;
        }

        /// <summary>
        /// Starts the app once more on the same data folder, as after the app was ended.
        /// </summary>
        public TestPhone Restart() => Start();

        /// <summary>
        /// The back arrow of the navigation bar: the page on top is popped.
        /// </summary>
        public void NavigateBack() => Touch(() => Phone.CurrentPage.Navigation.PopAsync());

        /// <summary>
        /// Picks the side menu's entry with this title (or, when its title has changed, the entry
        /// that opens this page), and waits until the menu has handled it.
        /// </summary>
        public void Menu(string title, Type page = null)
        {
            ListView list = null;
            Touch(() =>
            {
                list = ((Jalvalia.Views.MainView)Phone.App.MainPage).FindByName<Jalvalia.Views.MainMasterView>("MasterView").ListView;
                list.SelectedItem = list.ItemsSource.Cast<Jalvalia.Models.MainPageMenuItem>().First(i => i.Title == title || i.TargetType == page);
            });
            Assert.True(Phone.WaitFor(() => list.SelectedItem == null));
        }

        /// <summary>
        /// The hardware back button.
        /// </summary>
        public void Back() => Touch(() => Phone.App.MainPage.SendBackButtonPressed());

        public void Dispose()
        {
            Console.SetOut(originalOut);
            Console.SetIn(originalIn);
        }
    }
}
