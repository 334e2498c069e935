using Xamarin.Forms;

namespace RENNEDEX
{
    /// <summary>
    /// Shows one comic: the site's membed.php page for it.
    /// </summary>
    public class player : ContentPage
    {
        public player(cover item)
        {
            Title = item.title;
            Content = new WebView { Source = item.linkURL };
        }
    }
}
