/*
 * Builds the search page in code: a title bar with a cart icon and count badge, a search bar and
 * button, a grouped product list, a no-results notice and a spinner overlay, all starting hidden.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Connectivity;
using Newtonsoft.Json;
namespace PelmeLin
{
    public partial class Search : ContentPage
    {
        Label title1;
        Frame fcart;
        Label cart;
        SearchBar searchText;
        ListView lstProduct;
        Frame nodet;
        /// <summary>
        /// Added to the page after the content at full size, so when visible it covers the whole
        /// page.
        /// </summary>
        ContentView popup;
        ActivityIndicator activityIndicator;
        #region Layout
        private void InitializeComponent()
        {
            Title = "Search";

            Grid titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                ColumnSpacing = 5,
                Padding = new Thickness(5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) },
                }
            };
            Grid.SetRow(titleGrid, 0);
            title1 = new Label
            {
                Text = "Search",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["titleColor"],
                FontSize = 18,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = (string)Application.Current.Resources["NormalFont"]
            };
            titleGrid.Children.Add(title1, 0, 0);

            AbsoluteLayout cartLayout = new AbsoluteLayout();
            TapGestureRecognizer cartTap = new TapGestureRecognizer();
            cartTap.Tapped += Cart_Clicked;
            cartLayout.GestureRecognizers.Add(cartTap);
            Image cartImage = new Image { Source = "cart.png", VerticalOptions = LayoutOptions.Center, HeightRequest = 34.6, WidthRequest = 34.6 };
            cartLayout.Children.Add(cartImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            cart = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 20,
                HeightRequest = 20,
                FontSize = 10
            };
            fcart = new Frame
            {
                HasShadow = false,
                CornerRadius = 10,
                IsClippedToBounds = true,
                OutlineColor = (Color)Application.Current.Resources["CartColor"],
                Padding = new Thickness(0),
                Content = new StackLayout { BackgroundColor = (Color)Application.Current.Resources["CartColor"], Children = { cart } }
            };
            cartLayout.Children.Add(fcart, new Rectangle(0.8, -0.3, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            titleGrid.Children.Add(cartLayout, 1, 0);
            NavigationPage.SetTitleView(this, titleGrid);

            searchText = new SearchBar
            {
                Placeholder = "Enter Text to be searched",
                FontFamily = (string)Application.Current.Resources["NormalFont"],
                FontSize = 14,
                MaxLength = 100
            };
            Frame searchFrame = new Frame
            {
                CornerRadius = 20,
                BackgroundColor = (Color)Application.Current.Resources["GrayColor1"],
                IsClippedToBounds = true,
                Padding = new Thickness(0),
                Content = searchText
            };
            Button searchButton = new Button
            {
                Text = "Search",
                HorizontalOptions = LayoutOptions.Center,
                BackgroundColor = (Color)Application.Current.Resources["titleColor"],
                BorderWidth = 2,
                BorderColor = (Color)Application.Current.Resources["titleColor"],
                TextColor = Color.White,
                CornerRadius = 15,
                FontFamily = (string)Application.Current.Resources["NormalFont"],
                Padding = new Thickness(10)
            };
            searchButton.Clicked += Search_Clicked;
            StackLayout searchLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 5, 10, 0),
                Children = { searchFrame, searchButton }
            };

            lstProduct = new ListView
            {
                HasUnevenRows = true,
                Margin = new Thickness(10),
                IsVisible = false,
                SelectionMode = ListViewSelectionMode.None,
                Footer = "",
                SeparatorColor = (Color)Application.Current.Resources["titleColor3"],
                IsGroupingEnabled = true,
                GroupHeaderTemplate = LoadGroupHeaderTemplate(),
                ItemTemplate = CreateProductTemplate()
            };
            lstProduct.ItemTapped += LstProduct_ItemTapped;

            nodet = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = true,
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                IsVisible = false,
                CornerRadius = 20,
                OutlineColor = new OnPlatform<Color> { Android = (Color)Application.Current.Resources["titleColor3"], iOS = (Color)Application.Current.Resources["titleColor3"] },
                Margin = new OnPlatform<Thickness> { Android = new Thickness(10), iOS = new Thickness(10) },
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 1,
                    Children =
                    {
                        new Label
                        {
                            Text = "No Items present for this criteria",
                            FontSize = 18,
                            FontAttributes = FontAttributes.Bold,
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontFamily = (string)Application.Current.Resources["BoldFont"]
                        }
                    }
                }
            };
            Grid.SetRow(nodet, 1);

            StackLayout contentLayout = new StackLayout { Children = { searchLayout, lstProduct, nodet } };

            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, 100, 100));
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);
            popup = new ContentView
            {
                BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417),
                Padding = new Thickness(10, 0),
                IsVisible = false,
                Content = activityIndicator
            };

            AbsoluteLayout pageLayout = new AbsoluteLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            pageLayout.Children.Add(contentLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            pageLayout.Children.Add(popup, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            Content = pageLayout;
        }
        #endregion
        protected override void OnDisappearing()
        {
            // Drops the results when the page leaves the screen.
            lstProduct.ItemsSource = null;
            lstProduct.SelectedItem = null;
            base.OnDisappearing();
        }
    }

}
