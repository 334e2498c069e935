using Xamarin.Forms;

namespace RENNEDEX
{
    public class App : Application
    {
        /// <summary>
        /// The site's address, ending in "/": the pages append the paths of their lists, images
        /// and player page.
        /// </summary>
        public static string website = "http://localhost:8080/";
        /// <summary>
        /// The search catalogue, null until SearchPage loads it.
        /// </summary>
        public static thumbnail[] thumbs;

        public App()
        {
            MainPage = new MainTabContainer();
        }
    }
}
