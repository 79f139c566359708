/*
 * Builds the booking page in code: a title bar with back, cart and home taps, a book list, and
 * hidden empty-state and loading views.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PanCardView.Controls;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using System.Net.Http;
using Newtonsoft.Json;

namespace PelmeLin
{
    public partial class BookDetail : ContentPage
    {
        private Label title1;
        private Frame fcart;
        private Label cart;
        private Label username;
        private Label billdate;
        private ListView lstBook;
        private Frame nocart;
        /// <summary>
        /// Added last to the root layout, so it covers the page when shown.
        /// </summary>
        private ContentView popup;
        private ActivityIndicator activityIndicator;

        private void InitializeComponent()
        {
            NavigationPage.SetHasBackButton(this, false);

            // Title bar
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
                Text = "Booking",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["titleColor"],
                FontSize = 18,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = (string)Application.Current.Resources["NormalFont"]
            };
            Grid.SetColumn(title1, 1);
            titleGrid.Children.Add(title1);

            var cartLayout = new AbsoluteLayout { WidthRequest = 30 };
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
                OutlineColor = (Color)Application.Current.Resources["CartColor"],
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(fcart, new Rectangle(0.9, -0.1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(fcart, AbsoluteLayoutFlags.PositionProportional);

            var cartBadge = new StackLayout
            {
                BackgroundColor = (Color)Application.Current.Resources["CartColor"]
            };
            cart = new Label
            {
                FontSize = 10,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 18,
                HeightRequest = 18
            };
            cartBadge.Children.Add(cart);
            fcart.Content = cartBadge;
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

            // Page content
            var rootLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);

            var headerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5),
                Spacing = 2
            };
            username = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };
            headerLayout.Children.Add(username);
            billdate = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };
            headerLayout.Children.Add(billdate);
            mainLayout.Children.Add(headerLayout);

            var separator = new BoxView
            {
                HeightRequest = 2,
                Color = (Color)Application.Current.Resources["GrayColor"]
            };
            mainLayout.Children.Add(separator);

            lstBook = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                Footer = ""
            };
            var bookTemplate = new DataTemplate();
            var bookTemplateLoader = new BookItemTemplate
            {
                parentValues = new object[] { bookTemplate, lstBook, mainLayout, rootLayout, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)bookTemplate).LoadTemplate = bookTemplateLoader.LoadDataTemplate;
            lstBook.ItemTemplate = bookTemplate;
            mainLayout.Children.Add(lstBook);

            nocart = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                IsVisible = false,
                OutlineColor = new OnPlatform<Color> { Android = Color.Gray, iOS = Color.Gray },
                Margin = new OnPlatform<Thickness> { Android = new Thickness(10), iOS = new Thickness(10) }
            };
            var noCartLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1
            };
            var noCartLabel = new Label
            {
                Text = "No Booking Details available",
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };
            noCartLayout.Children.Add(noCartLabel);
            nocart.Content = noCartLayout;
            mainLayout.Children.Add(nocart);
            rootLayout.Children.Add(mainLayout);

            // Loading overlay
            popup = new ContentView
            {
                BackgroundColor = Color.FromHex("#C0808080"),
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
