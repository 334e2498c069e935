/*
 * Lists all series in a two-column grid of thumbnails. All of the work sits in OnAppearing, so
 * markup initialisation, heading setup and a blocking fetch of the series list happen again on
 * every appearance. Each record becomes a thumbnail whose navigation is this page's.
 */
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENNEDEX
{
    public partial class SeriesPage : ContentPage
    {
        public SeriesPage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Because InitializeComponent is called here rather than in the constructor, it runs
            // on every appearance, before the grid is filled.
            InitializeComponent();

            Title = "Les Séries";
            NavigationPage.SetHasNavigationBar(this, false);
            titleSeries.Text = "Les Séries";
            titleSeries.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            titleSeries.FontAttributes = FontAttributes.Bold;
            UrlToJson url = new UrlToJson();
            url.getDataFromUrl(App.website + "/RENNEDEX/process_app_listSeries.php?id=3213456");
            int nbSerie = 0;

            if (url.status == 0)
            {
                foreach (JObject obj in url.array)
                {
                    var p = new thumbnail(obj);

                    p.createVisuel(true, false);
                    // Items fill row by row: index n goes to column n % 2, row n / 2.
                    series.Children.Add(p.visuel, nbSerie % 2, nbSerie / 2);
                    // The navigation is assigned after createVisuel has built the visual.
                    p.nav = this.Navigation;
                    nbSerie++;
                }
            }
        }
        protected override void OnDisappearing()
        {
            BindingContext = null;
            base.OnDisappearing();
            GC.Collect();
        }
    }
}
