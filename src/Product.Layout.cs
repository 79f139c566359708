/*
 * Builds the product page in code: a title bar with back, cart-count badge and home taps, a search
 * bar, a product list and a hidden grouped related list, plus a hidden full-screen overlay with a
 * spinner.
 */
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    public partial class Product : ContentPage
    {
        private Label title1;
        private Frame fcart;
        private Label cart;
        private StackLayout main;
        private Frame searchbar;
        private ListView lstProduct;
        private ListView lstrelated;
        /// <summary>
        /// Added to the root layout after the main stack and sized to fill it, so when shown it
        /// sits on top of and covers the lists.
        /// </summary>
        private ContentView popup;
        private ActivityIndicator activityIndicator;

        private static object AppResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            Title = "Products";
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            var titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 5,
                Padding = new Thickness(5)
            };
            Grid.SetRow(titleGrid, 0);
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });

            var backImage = new Image
            {
                Source = "back.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(-20, 0, 0, 0)
            };
            Grid.SetColumn(backImage, 0);
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += Back_Tapped;
            backImage.GestureRecognizers.Add(backTap);
            titleGrid.Children.Add(backImage);

            title1 = new Label
            {
                Text = "Product",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)AppResource("titleColor"),
                FontSize = 18,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = (string)AppResource("NormalFont")
            };
            Grid.SetColumn(title1, 1);
            titleGrid.Children.Add(title1);

            var cartLayout = new AbsoluteLayout();
            Grid.SetColumn(cartLayout, 2);
            var cartTap = new TapGestureRecognizer();
            cartTap.Tapped += Cart_Clicked;
            cartLayout.GestureRecognizers.Add(cartTap);

            var cartImage = new Image
            {
                Source = "cart.png",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 34.6,
                WidthRequest = 34.6
            };
            AbsoluteLayout.SetLayoutBounds(cartImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(cartImage, AbsoluteLayoutFlags.All);
            cartLayout.Children.Add(cartImage);

            fcart = new Frame
            {
                HasShadow = false,
                CornerRadius = 10,
                IsClippedToBounds = true,
                OutlineColor = (Color)AppResource("CartColor"),
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(fcart, new Rectangle(0.9, -0.2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(fcart, AbsoluteLayoutFlags.PositionProportional);

            var cartStack = new StackLayout
            {
                BackgroundColor = (Color)AppResource("CartColor")
            };
            cart = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 20,
                HeightRequest = 20,
                FontSize = 10
            };
            cartStack.Children.Add(cart);
            fcart.Content = cartStack;
            cartLayout.Children.Add(fcart);
            titleGrid.Children.Add(cartLayout);

            var homeImage = new Image
            {
                Source = "home.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 34.6,
                WidthRequest = 34.6
            };
            Grid.SetColumn(homeImage, 3);
            var homeTap = new TapGestureRecognizer();
            homeTap.Tapped += Home_Clicked;
            homeImage.GestureRecognizers.Add(homeTap);
            titleGrid.Children.Add(homeImage);

            NavigationPage.SetTitleView(this, titleGrid);

            var rootLayout = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            main = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(main, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(main, AbsoluteLayoutFlags.All);

            searchbar = new Frame
            {
                CornerRadius = 20,
                BackgroundColor = (Color)AppResource("GrayColor1"),
                IsClippedToBounds = true,
                Padding = new Thickness(0, 0, 5, 0),
                Margin = new Thickness(10, 5, 10, 0)
            };
            var searchBox = new SearchBar
            {
                Placeholder = "Search",
                FontFamily = (string)AppResource("NormalFont"),
                FontSize = 14
            };
            searchBox.TextChanged += SearchBar_TextChanged;
            searchbar.Content = searchBox;
            main.Children.Add(searchbar);

            lstProduct = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                Margin = new Thickness(5),
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Footer = ""
            };
            lstProduct.ItemTapped += LstProduct_ItemTapped;
            var productTemplate = new DataTemplate();
            var productTemplateLoader = new ProductItemTemplate
            {
                parentValues = new object[] { productTemplate, lstProduct, main, rootLayout, this },
                root = this
            };
            ((IDataTemplate)productTemplate).LoadTemplate = productTemplateLoader.LoadDataTemplate;
            lstProduct.ItemTemplate = productTemplate;
            main.Children.Add(lstProduct);

            lstrelated = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                Margin = new Thickness(5),
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                RowHeight = 70,
                IsVisible = false,
                Header = "",
                VerticalOptions = LayoutOptions.FillAndExpand,
                Footer = "",
                IsGroupingEnabled = true
            };
            lstrelated.ItemTapped += Lstrelated_ItemTapped;
            var relatedHeaderTemplate = new DataTemplate();
            var relatedHeaderTemplateLoader = new RelatedGroupHeaderTemplate
            {
                parentValues = new object[] { relatedHeaderTemplate, lstrelated, main, rootLayout, this },
                root = this
            };
            ((IDataTemplate)relatedHeaderTemplate).LoadTemplate = relatedHeaderTemplateLoader.LoadDataTemplate;
            lstrelated.GroupHeaderTemplate = relatedHeaderTemplate;
            var relatedItemTemplate = new DataTemplate();
            var relatedItemTemplateLoader = new RelatedItemTemplate
            {
                parentValues = new object[] { relatedItemTemplate, lstrelated, main, rootLayout, this },
                root = this
            };
            ((IDataTemplate)relatedItemTemplate).LoadTemplate = relatedItemTemplateLoader.LoadDataTemplate;
            lstrelated.ItemTemplate = relatedItemTemplate;
            main.Children.Add(lstrelated);

            rootLayout.Children.Add(main);

            popup = new ContentView
            {
                BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417),
                Padding = new Thickness(10, 0),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(popup, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popup, AbsoluteLayoutFlags.All);

            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, 100, 100));
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);
            popup.Content = activityIndicator;
            rootLayout.Children.Add(popup);

            Content = rootLayout;
        }
    }
}
