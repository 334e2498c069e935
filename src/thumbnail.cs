using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace RENNEDEX
{
    /// <summary>
    /// One tile of the two-column grids, built from one entry of a list.
    /// </summary>
    public class thumbnail
    {
        cover item;
        public string title;
        public string author;
        public bool titleIsVisible = true;
        public bool subtitleIsVisible = true;
        public View visuel;
        public INavigation nav;

        public thumbnail(JObject obj)
        {
            item = new cover(obj);
            title = item.title;
            author = item.author;
        }

        /// <summary>
        /// Builds visuel: the thumbnail, or the full-size cover with createExtract, with the
        /// title and subtitle below it with createLabel. A tap opens a series on nav, or any
        /// other comic in the player.
        /// </summary>
        public void createVisuel(bool createLabel, bool createExtract)
        {
            StackLayout stack = new StackLayout();
            stack.Children.Add(new Image { Source = createExtract ? item.coverPath : item.thumbnailPath, Aspect = Aspect.AspectFit });
            if (createLabel)
            {
                stack.Children.Add(new Label { Text = item.title, FontAttributes = FontAttributes.Bold, IsVisible = titleIsVisible });
                stack.Children.Add(new Label { Text = item.subtitle, IsVisible = subtitleIsVisible });
            }
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += async (sender, e) =>
            {
                if (string.Compare(item.turbofileRef, "albums") == 0)
                    await nav.PushAsync(new SeriePage(int.Parse(item.albumId)));
                else
                    await Application.Current.MainPage.Navigation.PushModalAsync(new player(item));
            };
            stack.GestureRecognizers.Add(tap);
            visuel = stack;
        }
    }
}
