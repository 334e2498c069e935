/*
 * Builds the home screen from a logo, an optional large visual for the newest item, and six titled
 * horizontal strips, each filled from a server list URL. Each strip fetches its JSON with
 * UrlToJson, turns every record into a cover, and hands the array to a HorizontalScrollLayout that
 * renders each item with BindedLayout. Selecting an item opens either the album's series page or a
 * modal player.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using RENNEDEX;
using System.Threading.Tasks;
using mcpNetwork.Components.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RENNEDEX
{		
	public partial class HomePage : ContentPage
	{
		StackLayout recentStrip;
		StackLayout popularStrip;
		StackLayout trendsStrip;
		StackLayout seriesStrip;
		StackLayout oneShotsStrip;
		StackLayout photoNovelsStrip;
		
		public HomePage ()
		{
			InitializeComponent ();

			// Adds 20 units of top padding on iOS only, which keeps content clear of the status
			// bar since the navigation bar is hidden.
			Padding = new Thickness (0, Device.OnPlatform (20, 0, 0), 0, 0);
			NavigationPage.SetHasNavigationBar(this, false);
            // The logo is cached for one hour, since the TimeSpan is 0 days and 1 hour.
            this.logo.Source = new UriImageSource
            {
                Uri = new Uri(App.website + "images/logo_RENNEDEX.png"),
                CachingEnabled = true,
                CacheValidity = new TimeSpan(0,1,0,0)
            };
			
			// buildTask returns an already completed task, so build finishes synchronously here
			// and every strip exists before the constructor returns.
			var b = build();
						
		}
		
		private async Task<bool> build(){
			ai.IsVisible = true;
			//power of async programming
			await buildTask();
			ai.IsVisible = false;
			return true;
		}
		private Task<bool> buildTask(){
			// The result is set before the method returns, so awaiting this task never yields and
			// all of this method's work runs on the caller's thread.
			var tcs = new TaskCompletionSource<bool>();
			
			recentStrip = createHorizontalScrollViewFromUrl (App.website + "/RENNEDEX/process_app_listBD_recent.php?id=4657678", "Les plus récentes", true);
			popularStrip = createHorizontalScrollViewFromUrl (App.website + "/RENNEDEX/process_app_listPop.php?id=468908", "Les plus populaires");
			trendsStrip = createHorizontalScrollViewFromUrl (App.website + "/RENNEDEX/process_app_listTrends.php?id=4567457", "Tendance");
			seriesStrip = createHorizontalScrollViewFromUrl (App.website + "/RENNEDEX/process_app_listSeries.php?id=3213456", "Les séries");
			oneShotsStrip = createHorizontalScrollViewFromUrl (App.website + "/RENNEDEX/process_app_listOne.php?id=4365394", "Les épisodes uniques");
			photoNovelsStrip = createHorizontalScrollViewFromUrl (App.website + "/RENNEDEX/process_app_listRP.php?id=4363529", "Les romans-photos");

			// Strips appear on the page in the order they are added, with the recent one first.
			HScrollLayout.Children.Add (recentStrip);
			HScrollLayout.Children.Add(popularStrip);
			HScrollLayout.Children.Add(trendsStrip);
			HScrollLayout.Children.Add(seriesStrip);
			HScrollLayout.Children.Add(oneShotsStrip);
			HScrollLayout.Children.Add(photoNovelsStrip);
			ai.IsVisible = false;
			
			tcs.SetResult(true);

			return tcs.Task;
		}

		public async Task<bool> createPage()
		{
			// Task.Run starts build on a thread-pool thread, and ConfigureAwait(false) returns the
			// result without going back to the caller's context.
			return await Task.Run(()=>runBuild()).ConfigureAwait(continueOnCapturedContext: false);
		}

		private Task<bool> runBuild()
		{
			return build();
		}
		
		#region event handlers
		private StackLayout createHorizontalScrollViewFromUrl(string url, string title, bool isTop=false) {
			var u = new UrlToJson();
			u.getDataFromUrl(url);

			List<cover> covers = new List<cover>();
			
			// Records are read only when status is 0. Otherwise the strip is still built, but with
			// just its heading and an empty item array.
			if(u.status == 0) {
				if(isTop && u.array.Length > 0){ //ce top contiendra la premiere serie => la + récente.
					JObject o = u.array[0];
					
					// Only the recent strip passes isTop, so only the first record of that list is
					// shown as a large visual in Top, with its title and subtitle hidden.
					RENNEDEX.thumbnail t = new thumbnail(o);
					t.titleIsVisible = false;
					t.subtitleIsVisible = false;
					t.createVisuel(false, true);
					Top.Children.Add(t.visuel);
				}
			
				foreach (JObject o in u.array)
			  	{          	
					covers.Add(new cover(o));
			  	}
			}

      // Each item gets a new BindedLayout that uses its cover as binding context. The selection
      // colour is transparent and only one item can be selected at a time.
      HorizontalScrollLayout hscroll = new HorizontalScrollLayout() { ItemSource = covers.ToArray(), ItemTemplate = new DataTemplate(typeof(BindedLayout)), SelectionBackGroundColor = Color.Transparent, MultiSelection=false};

      hscroll.ItemSelected += hscroll_ItemSelected;

			Label subtitle = new Label {
	      		Text = title,
	      		TextColor = Color.Red,
	      		FontAttributes = FontAttributes.Bold,
	      		FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
	      		HorizontalTextAlignment = TextAlignment.Start
	    	};
			
			StackLayout vstack = new StackLayout() {
				Children = {subtitle, hscroll},
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness (0,10,0,0)
			};
			
			return vstack;
		}

    async void hscroll_ItemSelected(object sender, HScrollEventArgs e)
    {
		var item = (cover)e.Data;

		// A turbofileRef equal to "albums" marks a record that stands for an album, so its albumId
		// is parsed as an integer and the series page opens instead of the player.
		if(string.Compare(item.turbofileRef, "albums") == 0){
			// we need to display the albums, not a direct view of the Turbofile !
			Application.Current.MainPage.Title = item.title;
			await Navigation.PushAsync(new NavigationPage(new SeriePage(int.Parse(item.albumId))));
		}
		else
		{
			await App.Current.MainPage.Navigation.PushModalAsync(new player(item));
		}
		await Task.Delay(250);
    }
		
		#endregion
	}
}
