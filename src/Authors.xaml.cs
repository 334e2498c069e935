/*
 * Shows the list of all authors. One blocking request fetches every author, and each JSON record
 * becomes an authorsDescription. A template built in code renders each record as a row, with the
 * photo in the left third and the name and comic count on the right. Tapping a row pushes an
 * AuthorPage for that author's id, titled with the author's name.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENNEDEX
{
    public partial class Authors : ContentPage
    {
        public Authors()
        {
            InitializeComponent();
            // The cast holds because e.Item is the tapped element of ItemsSource, which is filled
            // only with authorsDescription objects.
            AuthorList.ItemTapped += async (sender, e) =>
            {
                authorsDescription desc = (authorsDescription)e.Item;
                await this.Navigation.PushAsync(new AuthorPage(desc.authorId) { Title = desc.name });
            };
            Title = "Auteurs";
            NavigationPage.SetHasNavigationBar(this, false);
            UrlToJson url = new UrlToJson();
            url.getDataFromUrl(App.website + "/RENNEDEX/process_app_listAuthors.php");
            List<authorsDescription> descriptions = new List<authorsDescription>();

            // Any non-zero status leaves descriptions empty, so a failed load shows an empty list
            // with no error message.
            if (url.status == 0)
            {
                foreach (JObject obj in url.array)
                {
                    descriptions.Add(new authorsDescription(obj));
                }
            }
            int height = 150;
            // The factory runs for each cell created; the binding paths are property names of
            // authorsDescription, so renaming those properties breaks the display without a
            // compile error.
            DataTemplate template = new DataTemplate(() =>
            {
                Label name = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center };
                Label count = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), FontAttributes = FontAttributes.Italic, VerticalTextAlignment = TextAlignment.Center };
                StackLayout desc = new StackLayout { Children = { name, count }, Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Center };
                // The image is square at 80% of the row height: 150 * 0.8 = 120 units.
                Image image = new Image { Aspect = Aspect.AspectFit, WidthRequest = height * 0.8,  HeightRequest = height * 0.8, BackgroundColor = Color.Transparent };
                name.SetBinding(Label.TextProperty, "name");
                image.SetBinding(Image.SourceProperty, "photo");
                count.SetBinding(Label.TextProperty, "count");

                var grid = new Grid();
                // Star widths split the row 1:2, giving the image column one third of the width
                // and the text two thirds.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.Children.Add(image, 0, 0);
                grid.Children.Add(desc, 1, 0);
                grid.Padding = new Thickness(5, 0, 5, 0);
                // The fixed 150-unit cell Height is honoured because HasUnevenRows is enabled
                // further down.
                return new ViewCell { View = grid, Height = height };
            });
            AuthorList.ItemsSource = descriptions;
            AuthorList.ItemTemplate = template;
            AuthorList.HasUnevenRows = true;
        }
    }
}
