/*
 * Builds a three-tab root page; home and authors each sit inside their own navigation stack.
 */
using Xamarin.Forms;

namespace RENNEDEX
{
    public class MainTabContainer : TabbedPage
    {
        public MainTabContainer()
        {
            this.Children.Add(new NavigationPage(new HomePage()) { Title = "Accueil", Icon = "home.png"});
			this.Children.Add(new NavigationPage(new Authors()) { Title = "Auteurs", Icon = "auteurs.png" });
            // Search has no NavigationPage wrapper.
            this.Children.Add(new SearchPage() { Title = "Recherches", Icon = "recherches.png"});
        }
    }
}
