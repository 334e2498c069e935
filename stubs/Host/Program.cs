// Stand-in for the phone's Xamarin.Forms platform: starts App, shows the page in front as text
// and reads a user's commands from standard input: tab N, tap N, search [TEXT], back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RENNEDEX;
using Xamarin.Forms;

namespace Host
{
    public static class Program
    {
        static List<Action> taps = new List<Action>();
        static string mark = "";
        static MainThread main = new MainThread();

        public static void Main(string[] args)
        {
            if (args.Length > 0)
                App.website = args[0];
            Platform.Init();
            SynchronizationContext.SetSynchronizationContext(main);
            new App();
            // On a phone the platform raises Appearing and Disappearing itself as pages come and
            // go. Here they are sent by hand, only to the page in front, at start and whenever a
            // command changes that page.
            Front().SendAppearing();
            Show();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Page before = Front();
                try
                {
                    Run(line.Trim());
                    // A page that loads in the background shows its spinner until it is done.
                    main.RunUntil(() => !Find<ActivityIndicator>(Front()).Any(a => a.IsVisible && a.IsRunning));
                }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
                Page after = Front();
                if (after != before)
                {
                    before.SendDisappearing();
                    after.SendAppearing();
                }
                Show();
            }
        }

        static TabbedPage Tabs => (TabbedPage)Application.Current.MainPage;

        // The top modal page, else the selected tab, inside each NavigationPage its CurrentPage.
        static Page Front()
        {
            IReadOnlyList<Page> modals = Tabs.Navigation.ModalStack;
            Page page = modals.Count > 0 ? modals[modals.Count - 1] : Tabs.CurrentPage;
            while (page is NavigationPage navigation)
                page = navigation.CurrentPage;
            return page;
        }

        static void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "tab":
                    Tabs.CurrentPage = Tabs.Children[int.Parse(argument) - 1];
                    break;
                case "tap":
                    taps[int.Parse(argument) - 1]();
                    break;
                case "search":
                    SearchBar bar = Find<SearchBar>(Front()).First();
                    bar.Text = argument;
                    if (argument.Length > 0)
                        ((ISearchBarController)bar).OnSearchButtonPressed();
                    break;
                case "back":
                    if (Tabs.Navigation.ModalStack.Count > 0)
                        Tabs.Navigation.PopModalAsync();
                    else if (Tabs.CurrentPage is NavigationPage navigation)
                        navigation.PopAsync();
                    break;
                default:
                    Console.WriteLine("! commands: tab N, tap N, search [TEXT], back");
                    break;
            }
        }

        public static IEnumerable<T> Find<T>(Element element)
        {
            if (element is T found)
                yield return found;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                foreach (T t in Find<T>(child))
                    yield return t;
        }

        static void Show()
        {
            taps.Clear();
            Console.WriteLine("==== " + string.Join(" | ", Tabs.Children.Select((t, i) => (t == Tabs.CurrentPage ? "*" : "") + (i + 1) + " " + t.Title)));
            Page page = Front();
            Console.WriteLine("# " + page.Title);
            Print(page);
            Console.WriteLine();
        }

        static void Write(string text)
        {
            Console.WriteLine(mark + text);
            mark = "";
        }

        // Each visible label, image and web page in order; each thing a finger could tap gets a number.
        static void Print(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                taps.Add(() => tap.SendTapped(view));
                mark = "[" + taps.Count + "] ";
            }
            if (element is Label label && !string.IsNullOrEmpty(label.Text))
                Write(label.Text);
            if (element is Image image && image.Source != null)
                Write("image " + ((image.Source as UriImageSource)?.Uri.ToString() ?? image.Source.ToString()));
            if (element is WebView web)
                Write("web " + (web.Source as UrlWebViewSource)?.Url);
            if (element is ListView list)
                for (int i = 0; i < list.TemplatedItems.Count; i++)
                {
                    int row = i;
                    Cell cell = list.TemplatedItems[row];
                    taps.Add(() => list.NotifyRowTapped(row, cell));
                    mark = "[" + taps.Count + "] ";
                    if (cell is ViewCell viewCell)
                        Print(viewCell.View);
                }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Print(child);
        }
    }
}
