/*
 * Builds an author's detail page from two blocking HTTP requests made inside the constructor. The
 * first request fills the description label and a 150-unit image. The second lists the author's
 * comics: each becomes a thumbnail visual, placed in a two-column series grid or a one-shot grid
 * according to its "type" field. A section heading is hidden when its grid ends up empty.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using Xamarin.Forms;

namespace RENNEDEX
{
    public partial class AuthorPage : ContentPage
    {
        public int authorId;
        public AuthorPage() {
        }
        public AuthorPage(int id)
        {
            InitializeComponent();
            UrlToJson url = new UrlToJson();
            url.getDataFromUrl(App.website + "RENNEDEX/process_app_infoAuthor.php?id=" + id);
            int height = 150;
            Image image = new Image { Aspect = Aspect.AspectFit, WidthRequest = height, HeightRequest = height };
            // Inserting at index 0 puts the image ahead of any children declared in the grid
            // markup; it is added even when the info request fails, and then stays without a
            // source.
            GridLayout.Children.Insert(0, image);
            // Status 0 means a non-empty body was parsed; the length check guards against an empty
            // JSON array, and only the first record is read.
            if (url.status == 0 && url.array.Length > 0)
            {
                JObject obj = url.array[0];
                authorsDescription desc = new authorsDescription(obj);
                description.Text = desc.description;
                image.Source = desc.photo;
            }
            UrlToJson url2 = new UrlToJson();
            url2.getDataFromUrl(App.website + "RENNEDEX/process_app_listComicsAuthor.php?id=" + id);
            int nbSerie = 0;
            int nbOne = 0;

            if (url2.status == 0)
            {
                foreach (JObject obj in url2.array)
                {
                    var p = new thumbnail(obj);
                    p.createVisuel(true, false);
           
                    // The decoded type goes through a case-sensitive comparison, so only exactly
                    // "album" goes to the series grid; every other value, including a missing one,
                    // goes to the one-shot grid.
                    if (string.Compare(WebUtility.HtmlDecode((string)obj["type"]), "album")==0)
                    {
                        // Cells fill row by row in two columns: item 0 goes to column 0 row 0,
                        // item 1 to column 1 row 0, item 2 to column 0 row 1.
                        series.Children.Add(p.visuel, nbSerie % 2, nbSerie / 2);
                        // Only album thumbnails receive the page's navigation, and only after
                        // createVisuel has run.
                        p.nav = this.Navigation;
                        nbSerie++;
                    } else
                    {
                        one.Children.Add(p.visuel, nbOne % 2, nbOne / 2);
                        nbOne++;
                    }

                }
                if (nbOne == 0)
                {
                    lblone.IsVisible = false;
                }
                if (nbSerie == 0)
                    lblserie.IsVisible = false;
            }
        }

        protected override void OnDisappearing()
        {
            // On every disappearance the binding context is cleared before a full garbage
            // collection is requested.
            BindingContext = null;
            base.OnDisappearing();
            GC.Collect();
        }
    }
}
