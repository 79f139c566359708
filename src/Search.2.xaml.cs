using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Connectivity;
using Newtonsoft.Json;
namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : ContentPage
    {
        /// <summary>
        /// Tracks the results page, and is reset to 1 on every new search.
        /// </summary>
        int pageno = 1;
        bool flag = true;
        GridItemDetails gridItemDetails;
        Label title1;
        Frame fcart;
        Label cart;
        SearchBar searchText;
        ListView lstProduct;
        Frame nodet;
        ContentView popup;
        ActivityIndicator activityIndicator;
        public Search()
        {
            InitializeComponent();
        }
        #region Layout
        /// <summary>
        /// The page is built in code. The popup is added last to the absolute layout so it draws
        /// over the search content when visible.
        /// </summary>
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
            searchButton.Clicked += Button_Clicked;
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
                GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate),
                ItemTemplate = new DataTemplate(LoadProductTemplate)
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
        /// <summary>
        /// The badge is refreshed each time the page appears, so cart changes made on other pages
        /// show up. It is hidden only when the count text is exactly "0".
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (cart != null)
            {
                cart.Text = BaseClass.cartcount;
                if (BaseClass.cartcount == "0")
                {
                    fcart.IsVisible = false;

                }
                else
                {
                    fcart.IsVisible = true;

                }
            }
        }
        #region on Search Button Click
        private void Button_Clicked(object sender, EventArgs e)
        {
            // Empty or missing search text is ignored, and no request is sent.
            if (searchText == null) { return; }
            if (searchText.Text == null) { return; }
            if (searchText.Text == "") { return; }

            // A new search starts again from page 1 and clears the old results before fetching.
            pageno = 1;
            flag = true;
            lstProduct.ItemsSource = null;
            getProduct(searchText.Text);
        }
        #endregion
        #region Recall GetProducts
        private void recall()
        {
            if (searchText == null) { return; }
            if (searchText.Text == null) { return; }
            if (searchText.Text == "") { return; }
            gridItemDetails.BindingContext = null;
            lstProduct.ItemsSource = null;
            DataService dataService = new DataService();
            nodet.IsVisible = false;
            activityIndicator.IsRunning = true;
            popup.IsVisible = true;
            if ((CrossConnectivity.Current.IsConnected) == false)
            {
                DisplayAlert("Network Error", "No internet. Please check your internet setting.", "OK");
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
                return;
            }
            var allBranches = dataService.getProduct(searchText.Text);
            var asd = JsonConvert.DeserializeObject<RootObject>(allBranches.Result);

            if (asd.status == "1")
            {
                flag = true;
                nodet.IsVisible = false;
                lstProduct.IsVisible = true;
                lstProduct.ItemsSource = asd.data;
                if (asd.data.Count == 0)
                {
                    nodet.IsVisible = true;
                    lstProduct.IsVisible = false;
                }
            }
            else
            {
                DisplayAlert("Message", asd.data, "OK");
            }
            activityIndicator.IsRunning = false;
            popup.IsVisible = false;
        }
        #endregion
        #region GetProducts
        private void getProduct(string term)
        {
            if (searchText == null) { return; }
            if (searchText.Text == null) { return; }
            if (searchText.Text == "") { return; }
            lstProduct.SeparatorColor = Color.LightSlateGray;
            DataService dataService = new DataService();
            gridItemDetails = new GridItemDetails();
            nodet.IsVisible = false;
            lstProduct.IsVisible = false;
            activityIndicator.IsRunning = true;
            // The grey overlay with the spinner covers the page before the connectivity check, and
            // every exit path below hides it again.
            popup.IsVisible = true;
            // When offline, no request is made and the list stays hidden.
            if ((CrossConnectivity.Current.IsConnected) == false)
            {
                DisplayAlert("Network Error", "No internet. Please check your internet setting.", "OK");
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
                return;
            }
            var allBranches = dataService.getProduct(term);
            var asd = JsonConvert.DeserializeObject<RootObject>(allBranches.Result);

            // Only status "1" fills the list; any other status shows the response's data as the
            // alert text.
            if (asd.status == "1")
            {
                flag = true;
                nodet.IsVisible = false;
                lstProduct.IsVisible = true;
                // Setting the source to null first makes the list rebind even when given a new
                // result of the same shape.
                lstProduct.ItemsSource = null;
                lstProduct.ItemsSource = asd.data;
                // An empty result hides the list and shows the "No Items" frame instead.
                if (asd.data.Count == 0)
                {
                    nodet.IsVisible = true;
                    lstProduct.IsVisible = false;
                }
            }
            else
            {
                DisplayAlert("Message", asd.data, "OK");
            }
            activityIndicator.IsRunning = false;
            popup.IsVisible = false;
        }

        #endregion
        #region ItemTap Event
        private async void LstProduct_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (searchText == null) { return; }
            if (searchText.Text == null) { return; }
            if (searchText.Text == "") { return; }
            // Only taps on a Data item have a product to open.
            var asd = e.Item as Data;
            await Navigation.PushAsync(new ItemDetails(asd, 3));
        }
        #endregion
        protected override void OnDisappearing()
        {
            // Clears the results when the page is left, so coming back from details shows an empty
            // list until the user searches again.
            lstProduct.ItemsSource = null;
            ((ListView)lstProduct).SelectedItem = null;
            base.OnDisappearing();
        }
        #region Cart Clicked
        public void Cart_Clicked(object sender, EventArgs e)
        {
            // Records this screen under the "screen" preference before the cart replaces the whole
            // main page, which also drops the current navigation stack.
            Preferences.Set("screen", "Search");
            Application.Current.MainPage = new NavigationPage(new Cart());
        }
        #endregion
    }

}
