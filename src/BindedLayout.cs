/*
 * Turns one JSON record from the server into a cover object, with its text HTML-decoded and its
 * image and link URLs built from App.website. It also defines the view that shows one cover: an
 * image with a loading spinner centred over it, and a one-line title beneath. Data templates
 * create the view, so its bindings to title and thumbnailPath resolve against whichever cover is
 * set as its BindingContext.
 */
using System;
using mcpNetwork.Components.Forms;
using Xamarin.Forms;
using System.Net;

namespace  RENNEDEX
{
	
	/// <summary>
	/// Only Id, title, subtitle, coverPath and thumbnailPath are properties. The rest are plain
	/// fields, and Xamarin.Forms bindings can only target properties, so only the properties can be
	/// bound by name.
	/// </summary>
	public class cover {
		public int				Id {get;set;}
		public string			title {get;set;}
		public string			subtitle {get;set;}
		public string			turbofileRef;
		public string			coverPath {get;set;}
		public string			thumbnailPath {get;set;}
		public string			filePath;	
		public string			authorId;
		public string			linkURL;
		public string			albumId;
		public string			author;
		public bool				mobileProof;
		public bool				onTop;
		public cover(Newtonsoft.Json.Linq.JObject obj) {
			filePath = (string) obj["filePath"];
			authorId = (string) obj["authorId"];
			turbofileRef = (string) obj["turbofileRef"];
			title  = WebUtility.HtmlDecode((string) obj["title"]);
			subtitle  = WebUtility.HtmlDecode((string) obj["subtitle"]);
			
			// A leading "mini_" is dropped so that both paths start from the base name. For
			// example, "mini_a.jpg" gives a coverPath ending in "/a.jpg" and a thumbnailPath
			// ending in "/micro_a.jpg".
			if(filePath.Substring(0, 5).Equals("mini_", StringComparison.Ordinal)) {
				filePath = filePath.Substring(5);
			} 
			
			
			coverPath = App.website + "turbomedia/" + authorId + "/" + turbofileRef + "/" + filePath;
			thumbnailPath = App.website + "turbomedia/" + authorId + "/" + turbofileRef + "/" + "micro_" + filePath;
			linkURL = App.website + "membed.php?ref=" + turbofileRef;
			albumId = WebUtility.HtmlDecode((string) obj["albumId"]);
			author = WebUtility.HtmlDecode((string) obj["author"]);
			mobileProof =  (bool) obj["mobileProof"];
			onTop = (bool) obj["onTop"];
		}
		
		
	}

  public class BindedLayout : ContentView
  {
    protected Image iconImage;
    protected cover dataToDisplay;
    // Constructor of the layout
    // Contains a child stacklayout
    // That contains the cover image with a loading indicator
    // And the title label
    public BindedLayout()
    {
      this.BackgroundColor = Color.Transparent;
      this.Padding = 0;
      this.iconImage = new Image {
        HeightRequest = 100,
        WidthRequest = 178,
	    Aspect = Aspect.AspectFit,
        VerticalOptions = LayoutOptions.Start,
        HorizontalOptions = LayoutOptions.Center,
        BackgroundColor = Color.Transparent
      };
      Label titleLabel = new Label
              {
                  VerticalOptions = LayoutOptions.Start,
                  HorizontalOptions = LayoutOptions.Center,
                  FontSize = Device.OnPlatform(Device.GetNamedSize (NamedSize.Micro, typeof(Label)), Device.GetNamedSize(NamedSize.Micro, typeof(Label)), Device.GetNamedSize(NamedSize.Micro, typeof(Label))),
                  BackgroundColor = Color.Transparent,
				  LineBreakMode = LineBreakMode.TailTruncation,
                  WidthRequest = 178,
              };
      titleLabel.SetBinding(Label.TextProperty, "title");
      ActivityIndicator AI_Loading = new ActivityIndicator () { 
          Color = new Color (0.5),
          VerticalOptions=LayoutOptions.Center,
          HorizontalOptions=LayoutOptions.Center
      };
      AbsoluteLayout coverCenterLayout = new AbsoluteLayout
      {
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center
      };
      // This binding resolves against the cover in BindingContext, so the view shows the small
      // "micro_" thumbnail rather than the full cover image.
      this.iconImage.SetBinding(Image.SourceProperty, "thumbnailPath");
      coverCenterLayout.Children.Add(this.iconImage);
      AI_Loading.SetBinding (
            ActivityIndicator.IsRunningProperty, "IsLoading");
       // The spinner's context is the Image itself, so IsRunning follows Image.IsLoading and the
       // spinner stops once the thumbnail has loaded.
       AI_Loading.BindingContext = iconImage;
      coverCenterLayout.Children.Add(AI_Loading);
      //Must be a child of its parent, and with the property loading !
      AbsoluteLayout.SetLayoutFlags(AI_Loading,
            AbsoluteLayoutFlags.PositionProportional);
      // A proportional position of 0.5, 0.5 with auto size keeps the spinner centred over the
      // image, whatever size it is measured at.
      AbsoluteLayout.SetLayoutBounds(AI_Loading, 
            new Xamarin.Forms.Rectangle(
                .5, .5,
                AbsoluteLayout.AutoSize,
                AbsoluteLayout.AutoSize));
      StackLayout coverContainer = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        Children = { coverCenterLayout, titleLabel },
        BackgroundColor = Color.Transparent
      };
      this.Content = coverContainer;
    }

    /// <summary>
    /// The setter only stores the cover and does not change BindingContext, so the bindings above
    /// do not follow this value.
    /// </summary>
    public cover DataToDisplay {
      get {
        return dataToDisplay;
      }
      set {
        dataToDisplay = value;
      }
    }
  }
}
