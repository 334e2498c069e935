using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using mcpNetwork;

namespace RENNEDEX
{
	public class TrendsPage : ContentPage
	{
	    [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
	    private StackLayout layout;

	    [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
	    private StackLayout GridLayout;

	    [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
	    private Label titleTrends;

	    [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
	    private Grid trends;

	    [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
	    private RowDefinition rowdefSerie;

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

			trends.Children.Clear();
			int i = 0;
			if (api.status == 0)
				foreach(JObject j in api.array)
				{
					thumbnail th_ta = new thumbnail(j);
					th_ta.createVisuel(createLabel:true, createExtract:false);
					trends.Children.Add(th_ta.visuel, i % 2, i / 2);
					th_ta.nav = Navigation;
					++i;
				}
		}

	    [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
	    private void InitializeComponent()
	    {
	        global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TrendsPage));
	        layout = this.FindByName<StackLayout>("layout");
	        GridLayout = this.FindByName<StackLayout>("GridLayout");
	        titleTrends = this.FindByName<Label>("titleTrends");
	        trends = this.FindByName<Grid>("trends");
	        rowdefSerie = this.FindByName<RowDefinition>("rowdefSerie");
	    }
	}
}
