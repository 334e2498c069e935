/*
 * Shows one series. A blocking request returns the series' comics, the first record's name becomes
 * the heading, and every record, the first included, becomes a thumbnail laid out two per row. If
 * the request fails or returns no records, the grid stays empty and the headings are left as the
 * markup set them.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENNEDEX
{
    public partial class SeriePage : ContentPage
    {
        public SeriePage()
        {
        }

        public SeriePage(int id)
        {
            InitializeComponent();

            UrlToJson url = new UrlToJson();
            url.getDataFromUrl(App.website + "RENNEDEX/process_app_Serie.php?id=" + id);
            // The grid is emptied before filling, so the layout indices below start from cell 0.
            series.Children.Clear();
            int nbSerie = 0;

            if (url.status == 0 && url.array.Length > 0)
            {
                JObject data = url.array[0];
                // labelTitle receives the name but is hidden; titleSerie is the visible heading,
                // styled large and bold.
                labelTitle.Text = WebUtility.HtmlDecode((string)data["name"]);
                labelTitle.IsVisible = false;
                titleSerie.Text = WebUtility.HtmlDecode((string)data["name"]);
                titleSerie.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                titleSerie.FontAttributes = FontAttributes.Bold;
                // The navigation bar is hidden only when data loaded.
                NavigationPage.SetHasNavigationBar(this, false);
                foreach (JObject obj in url.array)
                {
                    var p = new thumbnail(obj);
                    p.createVisuel(true, false);
                    // Same two-column fill; for example, nbSerie 5 lands in column 1, row 2.
                    series.Children.Add(p.visuel, nbSerie % 2, nbSerie / 2);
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
