/*
 * A search page that filters a thumbnail list by title or author and shows the matches in a
 * two-column grid. Submitting the search bar resets startFrom and starts display, which shows the
 * activity indicator while displayTask runs. On first use, displayTask downloads the JSON list on
 * a background thread and caches it in App.thumbs, then rebuilds the grid from filterList.
 * Clearing the bar empties the grid and hides the no-result label.
 */
using System;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms.Xaml;

namespace RENNEDEX
{
    public partial class SearchPage : ContentPage
    {
        public int startFrom;
        public SearchPage ()
		{
			InitializeComponent ();

			// Device.OnPlatform takes iOS, Android and Windows Phone values, so only iOS gets 20
			// of top padding.
			Padding = new Thickness(0, Device.OnPlatform(20,0,0), 0, 0);
			this.startFrom = 0;
			this.searchBar.SearchCommand = new Command(() =>
			{
				this.startFrom = 0;
				// The returned task is not awaited, so the command returns at once.
				var b = this.display();
			});

			this.searchBar.TextChanged += (object sender, TextChangedEventArgs e) =>
			{
				this.startFrom = 0;
				if (this.searchBar.Text.Length == 0)
				{
					this.myGrid.Children.Clear();
					this.noresult.IsVisible = false;
				}
			};
		}



		/**
		 * Keep the thumbnails whose title or author contains the filter
		 * @param	filter
		 * @return
		 */
		public thumbnail[] filterList(string filter)
		{
			// A null filter becomes empty, and Contains("") is true, so every thumbnail matches.
			if (filter == null) filter = string.Empty;
			List<thumbnail> thumbs = new List<thumbnail>();
			if (App.thumbs != null)
			{
				for (int k = 0; k < App.thumbs.Length; k++)
				{
					// An entry whose comparison throws is skipped, and the search continues.
					try
					{
						thumbnail t = App.thumbs[k];
						if (t.title.ToLower().Contains(filter.ToLower()) || t.author.ToLower().Contains(filter.ToLower()))
						{
							thumbs.Add(t);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return thumbs.ToArray();

		}
		/**
		 * Show the search result while the activity indicator is visible
		 */
		private async Task<bool> display()
		{
			ai.IsVisible = true;
			await displayTask(searchBar.Text);
			ai.IsVisible = false;

			return true;
		}
		/**
		 * load the list of thumbnails if needed, away from the UI thread, and fill the grid
		 */
		async Task<bool> displayTask(string filter)
		{
			if (App.thumbs == null) // if the list is not loaded
			{
				var url = new UrlToJson();
				await Task.Run(() => url.getDataFromUrl(App.website + "/RENNEDEX/process_app_listBD_mini.php"));

				// A status of 0 counts as success; otherwise App.thumbs stays null and the next
				// search downloads again.
				if (url.status == 0)
				{
					List<thumbnail> thumbs = new List<thumbnail>();
					foreach (JObject o in url.array)
					{
						thumbs.Add(new thumbnail(o));
					}
					App.thumbs = thumbs.ToArray();
				}

			}
			this.myGrid.Children.Clear();
			thumbnail[] finalThumbs = filterList(filter);
			int cpt = 0;
			if (finalThumbs.Length == 0)
			{
				this.noresult.IsVisible = true;
			}
			else
			{
				this.noresult.IsVisible = false;
			}
			foreach (thumbnail t in finalThumbs)
			{
				t.createVisuel(true, false);
				// Column is cpt % 2 and row is cpt / 2, so the fifth match (cpt 4) goes to column
				// 0, row 2.
				this.myGrid.Children.Add(t.visuel, cpt % 2, cpt / 2);
				t.nav = this.Navigation;
				cpt++;
			}
			return true;
		}
	}
}
