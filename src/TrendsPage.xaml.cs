/*
 * Each time the page appears, it fetches trend items as JSON and lays them out as thumbnails in a
 * two-column grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RENNEDEX
{
	public partial class TrendsPage : ContentPage
	{
	    public TrendsPage()
		{
            InitializeComponent();  
		}

		protected override void OnAppearing()
		{

			base.OnAppearing();
			Title = "Tendances";
			NavigationPage.SetHasNavigationBar(this, false);


			//----------------
			// Titre En ce moment...
			//----------------


			titleTrends.Text  = "En ce moment...";
			titleTrends.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
			titleTrends.FontAttributes = FontAttributes.Bold;


			UrlToJson api = new UrlToJson();
			api.getDataFromUrl(App.website + "/RENNEDEX/process_app_listTrends.php?id=4567457");

			// OnAppearing reruns on each return to the page, so earlier thumbnails are cleared to
			// avoid duplicates.
			trends.Children.Clear();
			int i = 0;
			// Any status other than 0 leaves the grid empty.
			if (api.status == 0)
				foreach(JObject j in api.array)
				{
					thumbnail thumb = new thumbnail(j);
					thumb.createVisuel(createLabel:true, createExtract:false);
					// Column is i % 2 and row is i / 2, so item 3 goes to column 1, row 1.
					trends.Children.Add(thumb.visuel, i % 2, i / 2);
					thumb.nav = Navigation;
					++i;
				}
		}
	}
}
