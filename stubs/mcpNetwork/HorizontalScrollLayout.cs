// Stand-in for the third-party control mcpNetwork.Components.Forms.HorizontalScrollLayout,
// which no registry serves: a horizontal ScrollView with one view per item, made from
// ItemTemplate, that raises ItemSelected when a view is tapped.
using System;
using System.Collections;
using Xamarin.Forms;

namespace mcpNetwork.Components.Forms
{
    public class HScrollEventArgs : EventArgs
    {
        public object Data { get; set; }
    }

    public class HorizontalScrollLayout : ScrollView
    {
        IEnumerable itemSource;
        DataTemplate itemTemplate;
        View selected;

        public HorizontalScrollLayout()
        {
            Orientation = ScrollOrientation.Horizontal;
        }

        public event EventHandler<HScrollEventArgs> ItemSelected;

        public Color SelectionBackGroundColor { get; set; }

        public bool MultiSelection { get; set; }

        public IEnumerable ItemSource
        {
            get { return itemSource; }
            set { itemSource = value; build(); }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set { itemTemplate = value; build(); }
        }

        // The views are made once both the items and the template are there.
        void build()
        {
            if (itemSource == null || itemTemplate == null)
                return;
            StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal };
            foreach (object item in itemSource)
            {
                View view = (View)itemTemplate.CreateContent();
                view.BindingContext = item;
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => select(view, item);
                view.GestureRecognizers.Add(tap);
                row.Children.Add(view);
            }
            Content = row;
        }

        void select(View view, object item)
        {
            if (!MultiSelection && selected != null)
                selected.ClearValue(BackgroundColorProperty);
            view.BackgroundColor = SelectionBackGroundColor;
            selected = view;
            ItemSelected?.Invoke(this, new HScrollEventArgs { Data = item });
        }
    }
}
