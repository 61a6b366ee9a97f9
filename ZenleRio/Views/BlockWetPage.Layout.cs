/*
 * Builds the page layout in code: a full-size logo behind a pull-to-refresh list bound to RBItems,
 * LoadItemsCommand and IsBusy, above an 80-unit-high total footer.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenleRio.Models;

namespace ZenleRio.Views
{
    public partial class BlockWetPage : ContentPage
    {
        private BlockWetPage BlockWeightPage;
        private ListView BlockWetView;
        /// <summary>
        /// Right-hand footer cell, placed beside the translated total-weight caption.
        /// </summary>
        private Label lblName;

        public BlockWetPage()
        {
            InitializeComponent();
            Title = Translate("BWWTital");
        }

        private void InitializeComponent()
        {
            BlockWeightPage = this;
            Title = Translate("BWWTital");
            Visual = VisualMarker.Material;

            RelativeLayout rootLayout = new RelativeLayout();

            Image logo = new Image
            {
                Source = "LogoWater.png",
                VerticalOptions = LayoutOptions.Center
            };
            rootLayout.Children.Add(logo,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            Grid mainGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.82, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });

            StackLayout listLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(listLayout, 0);
            RelativeLayout.SetWidthConstraint(listLayout, Constraint.RelativeToParent(parent => parent.Width));

            ContentView listContainer = new ContentView
            {
                Padding = new Thickness(0, 1, 0, 1),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            RelativeLayout.SetWidthConstraint(listContainer, Constraint.RelativeToParent(parent => parent.Width));

            BlockWetView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true
            };
            BlockWetView.SetBinding(ListView.ItemsSourceProperty, new Binding("RBItems"));
            BlockWetView.SetBinding(ListView.RefreshCommandProperty, new Binding("LoadItemsCommand"));
            BlockWetView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            BlockWetView.ItemSelected += OnItemSelected;
            BlockWetView.ItemTemplate = LoadDataTemplate();

            listContainer.Content = BlockWetView;
            listLayout.Children.Add(listContainer);
            mainGrid.Children.Add(listLayout);

            StackLayout footerLayout = new StackLayout
            {
                Padding = new Thickness(1, 0, 1, 1),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = (Color)Application.Current.Resources["Primary"]
            };
            Grid.SetRow(footerLayout, 1);

            Frame totalFrame = new Frame
            {
                BorderColor = Color.White,
                HasShadow = true,
                BackgroundColor = Color.Transparent
            };

            Grid totalGrid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["Primary"],
                RowSpacing = 1,
                ColumnSpacing = 2
            };
            totalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            Label totalLabel = new Label
            {
                Style = (Style)Application.Current.Resources["BHLabel"],
                Text = Translate("TotalWeight"),
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(totalLabel, 0);
            Grid.SetColumn(totalLabel, 0);
            totalGrid.Children.Add(totalLabel);

            lblName = new Label
            {
                Style = (Style)Application.Current.Resources["BHLabel"],
                HorizontalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(lblName, 0);
            Grid.SetColumn(lblName, 1);
            totalGrid.Children.Add(lblName);

            totalFrame.Content = totalGrid;
            footerLayout.Children.Add(totalFrame);
            mainGrid.Children.Add(footerLayout);

            rootLayout.Children.Add(mainGrid, widthConstraint: Constraint.RelativeToParent(parent => parent.Width));
            Content = rootLayout;
        }
    }
}
