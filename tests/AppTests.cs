/*
 * Drives the app's pages against two local servers: Website.Server, serving data.json on a free
 * port, and a bare listener that answers every request with "[]". Both start once, when the class
 * is first used. Each test then sets App.website back to the data server and clears App.thumbs,
 * because earlier tests may have changed them. Tests find views with Host.Program.Find and read
 * the visible label texts. They tap a view by firing its first TapGestureRecognizer. Some tests
 * switch App.website to the empty-list server, or to a port with no listener, to check empty and
 * failed loads.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using mcpNetwork.Components.Forms;
using Newtonsoft.Json.Linq;
using RENNEDEX;
using Xamarin.Forms;
using Xunit;
using static Host.Program;

// Xamarin.Forms keeps static state (Application.Current, App.website, App.thumbs).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
    static readonly string site = "http://localhost:" + FreePort() + "/";
    static readonly string emptyListsSite = ServeEmptyLists();

    static AppTests()
    {
        Host.Platform.Init();
        Website.Server.Start(site);
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so this resets the statics before every test,
    /// including the site that earlier tests pointed at the empty or dead server.
    /// </summary>
    public AppTests()
    {
        App.website = site;
        App.thumbs = null;
    }

    /// <summary>
    /// Port 0 makes the system pick an unused port; the listener is then released, so nothing
    /// answers there until a server binds it.
    /// </summary>
    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // A site whose every list is an empty JSON array.
    static string ServeEmptyLists()
    {
        string prefix = "http://localhost:" + FreePort() + "/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerResponse response = listener.GetContext().Response;
                response.OutputStream.Write(Encoding.UTF8.GetBytes("[]"));
                response.Close();
            }
        }) { IsBackground = true }.Start();
        return prefix;
    }

    /// <summary>
    /// Find visits a parent before its children, in LogicalChildren order, so the texts come out in
    /// layout order. Only the label's own IsVisible is checked, not its parents'.
    /// </summary>
    static string[] Texts(Element element) => Find<Label>(element).Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)).Select(l => l.Text).ToArray();

    static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);

    static Page Tab(App app, int index) => ((TabbedPage)app.MainPage).Children[index];

    /// <summary>
    /// Expects the top modal page to be a player whose content is a WebView with a URL source; any
    /// other page makes a cast throw.
    /// </summary>
    static string PlayerLink(App app) => ((UrlWebViewSource)((WebView)((player)app.MainPage.Navigation.ModalStack.Last()).Content).Source).Url;

    static View[] Items(HorizontalScrollLayout strip) => ((StackLayout)strip.Content).Children.ToArray();

    /// <summary>
    /// Tab index 1 holds the authors list. The push is not awaited, so the cast relies on the row's
    /// handler having put AuthorPage in front by the time NotifyRowTapped returns.
    /// </summary>
    static AuthorPage OpenAuthor(App app, int row)
    {
        NavigationPage tab = (NavigationPage)Tab(app, 1);
        ListView list = Find<ListView>(tab.CurrentPage).Single();
        list.NotifyRowTapped(row, list.TemplatedItems[row]);
        return (AuthorPage)tab.CurrentPage;
    }

    [Fact]
    public void StartShowsTheThreeTabs()
    {
        App app = new App();
        Assert.Equal(new[] { "Accueil", "Auteurs", "Recherches" }, ((TabbedPage)app.MainPage).Children.Select(p => p.Title));
    }

    [Fact]
    public void HomeShowsTheNewestOnTopAndSixStripsFromTheirLists()
    {
        HomePage home = (HomePage)((NavigationPage)Tab(new App(), 0)).CurrentPage;
        Image top = Find<Image>(home.FindByName<StackLayout>("Top")).Single();
        // The top cover's path is the site, then "turbomedia/", the author id, the comic's ref and
        // its file name.
        Assert.Equal(site + "turbomedia/1/cafe/cafe.jpg", ((UriImageSource)top.Source).Uri.ToString());
        string[] strips = Find<HorizontalScrollLayout>(home).Select(s => ((Label)((StackLayout)s.Parent).Children[0]).Text + ": "
            + string.Join(", ", ((cover[])s.ItemSource).Select(c => c.title))).ToArray();
        Assert.Equal(new[] {
            "Les plus récentes: Café & croissants, Rendez-vous à l'aube, Le Retour, Un été à Nice, Le Grand Départ, Le Phare, La Cabane, La Traversée",
            "Les plus populaires: La Cabane, La Traversée, Le Phare, Café & croissants, Rendez-vous à l'aube, Le Retour, Le Grand Départ, Un été à Nice",
            "Tendance: Café & croissants, Le Phare, La Cabane",
            "Les séries: L'Île aux brumes, Les Frères Gaspard",
            "Les épisodes uniques: Café & croissants, Rendez-vous à l'aube",
            "Les romans-photos: Un été à Nice" }, strips);
        // Eight tiles, one for each comic of the most-recent strip.
        Assert.Equal(8, Find<BindedLayout>(Find<HorizontalScrollLayout>(home).First()).Count());
    }

    [Fact]
    public void HomeStripItemOpensASeriesOrThePlayer()
    {
        App app = new App();
        NavigationPage tab = (NavigationPage)Tab(app, 0);
        HorizontalScrollLayout[] strips = Find<HorizontalScrollLayout>(tab.CurrentPage).ToArray();
        Tap(Items(strips[3])[1]);
        // The series page sits inside a NavigationPage pushed on the Home tab, so the SeriePage is
        // that page's CurrentPage.
        SeriePage serie = (SeriePage)((NavigationPage)tab.CurrentPage).CurrentPage;
        Assert.Contains("Les Frères Gaspard", Texts(serie));
        Tap(Items(strips[0])[0]);
        Assert.Equal(site + "membed.php?ref=cafe", PlayerLink(app));
    }

    [Fact]
    public void AuthorsShowNamesAndCountsAndOpenTheAuthor()
    {
        App app = new App();
        ListView list = Find<ListView>(((NavigationPage)Tab(app, 1)).CurrentPage).Single();
        // Each author's count comes from the server. A count of 1 gives the singular "BD
        // Numérique" and any larger count gives the plural.
        Assert.Equal(new[] { "Léa Moreau", "5 BD Numériques", "Hugo Bertin", "2 BD Numériques", "Inès Carpentier", "1 BD Numérique" },
            list.TemplatedItems.SelectMany(cell => Texts(((ViewCell)cell).View)));
        Assert.Equal("Hugo Bertin", OpenAuthor(app, 1).Title);
    }

    [Fact]
    public void AuthorPageSplitsSeriesFromOtherComicsAndHidesEmptyHeadings()
    {
        App app = new App();
        AuthorPage lea = OpenAuthor(app, 0);
        // The server HTML-encodes every string, so "&" arrives as "&amp;"; the label showing "&"
        // proves that the app decodes it.
        Assert.Equal("Léa dessine la mer & les îles bretonnes.", lea.FindByName<Label>("description").Text);
        Assert.Equal(new[] { "L'Île aux brumes" }, Texts(lea.FindByName<Grid>("series")));
        // Each comic that belongs to no series is followed by its kind: "Histoire complète" for a
        // single story, "Roman-photo" for a photo novel.
        Assert.Equal(new[] { "Café & croissants", "Histoire complète", "Un été à Nice", "Roman-photo" }, Texts(lea.FindByName<Grid>("one")));
        Assert.True(lea.FindByName<Label>("lblserie").IsVisible && lea.FindByName<Label>("lblone").IsVisible);
        ((NavigationPage)Tab(app, 1)).PopAsync();
        AuthorPage hugo = OpenAuthor(app, 1);
        Assert.False(hugo.FindByName<Label>("lblone").IsVisible);
        Tap(hugo.FindByName<Grid>("series").Children[0]);
        Assert.IsType<SeriePage>(((NavigationPage)Tab(app, 1)).CurrentPage);
        // Author 3 has no series, so that heading is hidden.
        Assert.False(new AuthorPage(3).FindByName<Label>("lblserie").IsVisible);
        App.website = emptyListsSite;
        // Author 1 does have comics, so the hidden heading follows from the empty list the site
        // returns, not from the author.
        Assert.False(new AuthorPage(1).FindByName<Label>("lblone").IsVisible);
    }

    [Fact]
    public void SeriePageShowsItsVolumesAndPlaysOne()
    {
        App app = new App();
        SeriePage serie = new SeriePage(10);
        // The series name comes first, then each volume's title followed by its tome label.
        Assert.Equal(new[] { "L'Île aux brumes", "La Traversée", "Tome 1", "Le Phare", "Tome 2", "Le Retour", "Tome 3" }, Texts(serie));
        Tap(serie.FindByName<Grid>("series").Children[1]);
        Assert.Equal(site + "membed.php?ref=ile2", PlayerLink(app));
        App.website = emptyListsSite;
        // With an empty list not even the series name shows, since it is read from the volumes'
        // "name" field.
        Assert.Empty(Texts(new SeriePage(10)));
    }

    [Fact]
    public void SeriesAndTrendsPagesBuildTheirGridsWhenTheyAppear()
    {
        NavigationPage tab = (NavigationPage)Tab(new App(), 0);
        // PushAsync sends no Appearing here, and these pages build their grids on Appearing, so
        // the test sends it by hand.
        tab.PushAsync(new SeriesPage());
        tab.CurrentPage.SendAppearing();
        Assert.Equal(new[] { "Les Séries", "L'Île aux brumes", "Les Frères Gaspard" }, Texts(tab.CurrentPage));
        tab.PushAsync(new TrendsPage());
        tab.CurrentPage.SendAppearing();
        tab.CurrentPage.SendDisappearing();
        tab.CurrentPage.SendAppearing();
        // After a second Appearing the grid still holds three tiles, one for each trending comic,
        // rather than six.
        Assert.Equal(3, tab.CurrentPage.FindByName<Grid>("trends").Children.Count);
    }

    [Fact]
    public void SearchMatchesTitleOrAuthorWhateverTheCase()
    {
        SearchPage search = (SearchPage)Tab(new App(), 2);
        SearchBar bar = search.FindByName<SearchBar>("searchBar");
        Grid grid = search.FindByName<Grid>("myGrid");
        Label noresult = search.FindByName<Label>("noresult");
        ActivityIndicator ai = search.FindByName<ActivityIndicator>("ai");
        string[] Search(string text)
        {
            bar.Text = text;
            ((ISearchBarController)bar).OnSearchButtonPressed();
            return Texts(grid);
        }
        // The first search loads the catalogue while the main thread stays free and the spinner shows.
        SynchronizationContext before = SynchronizationContext.Current;
        Host.MainThread main = new Host.MainThread();
        SynchronizationContext.SetSynchronizationContext(main);
        Search("BERTIN");
        Assert.True(ai.IsVisible);
        main.RunUntil(() => !ai.IsVisible);
        SynchronizationContext.SetSynchronizationContext(before);
        // "BERTIN" matches the author Hugo Bertin in another case, giving his two comics.
        Assert.Equal(new[] { "La Cabane", "Le Grand Départ" }, Texts(grid));
        // The catalogue arrives HTML-encoded, so this match on "&" depends on the titles having
        // been decoded.
        Assert.Equal(new[] { "Café & croissants" }, Search("café &"));
        Assert.False(noresult.IsVisible);
        Assert.Empty(Search("zzz"));
        Assert.True(noresult.IsVisible);
        Search("phare");
        bar.Text = "";
        // Clearing the text without pressing search empties the grid and hides the no-result
        // label, so the page reacts to the text change itself.
        Assert.Empty(grid.Children);
        Assert.False(noresult.IsVisible);
    }

    [Fact]
    public void UrlToJsonTellsDataFromEmptyBodyFromError()
    {
        UrlToJson url = new UrlToJson();
        url.getDataFromUrl(site + "RENNEDEX/process_app_listAuthors.php");
        // Status 0: a JSON array was read, here the three authors.
        Assert.Equal(0, url.status);
        Assert.Equal(3, url.array.Length);
        url.getDataFromUrl(site + "RENNEDEX/process_app_infoAuthor.php?id=99");
        // Status 1: an empty body, which the server sends when no author has id 99.
        Assert.Equal(1, url.status);
        url.getDataFromUrl(site + "membed.php?ref=cafe");
        // Status 2: a body that is not a JSON array, here the player's HTML. A fresh instance
        // follows so that the next status 2 comes from the failed connection alone.
        Assert.Equal(2, url.status);
        url = new UrlToJson();
        url.getDataFromUrl("http://localhost:" + FreePort() + "/");
        Assert.Equal(2, url.status);
    }

    [Fact]
    public void CoverStripsTheMiniPrefixAndBuildsItsPaths()
    {
        // "mini_p1.jpg" gives the cover "p1.jpg" and the thumbnail "micro_p1.jpg", and the HTML
        // entities in the title decode to an apostrophe and "Î".
        cover c = new cover(JObject.Parse("{filePath:'mini_p1.jpg',authorId:'12',turbofileRef:'abc',title:'L&#39;&#206;le',mobileProof:true,onTop:false}"));
        Assert.Equal("L'Île", c.title);
        Assert.Equal(site + "turbomedia/12/abc/p1.jpg", c.coverPath);
        Assert.Equal(site + "turbomedia/12/abc/micro_p1.jpg", c.thumbnailPath);
        Assert.Equal(site + "membed.php?ref=abc", c.linkURL);
    }

    [Fact]
    public void HomeStripWhoseListCannotBeReadKeepsItsTitleAndNoCover()
    {
        // No server listens on this port, so each list request fails. Every strip still shows its
        // title, but no tile or top cover is built.
        App.website = "http://localhost:" + FreePort() + "/";
        HomePage home = new HomePage();
        Assert.Equal(6, Find<HorizontalScrollLayout>(home).Count());
        Assert.Contains("Les séries", Texts(home));
        Assert.Empty(Find<BindedLayout>(home));
        Assert.Empty(home.FindByName<StackLayout>("Top").Children);
        App.website = emptyListsSite;
        // Empty lists also keep all six strips.
        Assert.Equal(6, Find<HorizontalScrollLayout>(new HomePage()).Count());
    }
}
