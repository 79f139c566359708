/*
 * Shows the pending cart kept by db as JSON and lets the user edit, remove, clear or send its
 * items. RefreshData reads the stored cart on every refresh. It groups the items by BILLDATE into
 * OrderGroup lists, or shows one blank placeholder item when the cart is empty. It also shows the
 * total of all AMT values. Each cell is built in code by LoadDataTemplate, and its buttons pass
 * their bound product to OnMore or OnRemove. Those handlers read the stored JSON again and match
 * items by BILLDATE plus PRD_CODE. OnRemove writes the changed cart back through db and refreshes.
 */
using FFImageLoading.Forms;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelmeLin.Common;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cart : ContentPage
    {
        /// <summary>
        /// Storage for the pending cart; every handler reads the cart from here rather than from
        /// the displayed list, so the stored JSON is the source of truth.
        /// </summary>
        db _db;
        public static string itemBack;
        /// <summary>
        /// Holds the placeholder list only; the grouped branch of RefreshData binds orderList and
        /// leaves this field unchanged.
        /// </summary>
        ObservableCollection<product> productCart;

        public Cart()
        {
            InitializeComponent();
            _db = new db();
            // The list is filled before its ItemTemplate is assigned; both are set before the page
            // first appears.
            RefreshData();
            recyclerAllProducts.ItemTemplate = new DataTemplate(LoadDataTemplate);
        }

        /// <summary>
        /// Shows the stored cart again when the page comes back from Details or CartOrder.
        /// </summary>
        protected override void OnAppearing()
        {
            RefreshData();
            base.OnAppearing();
        }

        async void Back_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        void Home_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new Dashboard();
        }

        public void RefreshData()
        {
            // Each refresh deserializes a fresh copy, so edits made on other pages are picked up.
            pendingcart pendingCart = Newtonsoft.Json.JsonConvert.DeserializeObject<pendingcart>(_db.pendingCart());
            // Every AMT string must parse as a decimal or the refresh throws. Example: AMT values
            // "120" and "30.5" give 150.5, shown as "150.5"; a total of 200 is shown as "200".
            decimal amt = pendingCart.favoriles.Sum(x => decimal.Parse(x.AMT));
            lblAmt.Text = amt.ToString("0.#");

            if (pendingCart.favoriles.Count() > 0)
            {
                var orderList = new ObservableCollection<OrderGroup<string, product>>();
                // Items sharing a BILLDATE end up in one group, keyed by that date string.
                var groupOrder = from c in pendingCart.favoriles
                                 group c by c.BILLDATE into cg
                                 select new { GroupName = cg.Key, Items = cg };

                foreach (var order in groupOrder)
                {
                    OrderGroup<string, product> orderGroup = new OrderGroup<string, product>(order.GroupName, order.Items);
                    orderList.Add(orderGroup);
                }
                recyclerAllProducts.IsGroupingEnabled = true;
                // Group headers show OrderGroup.Key, which is the BILLDATE.
                recyclerAllProducts.GroupDisplayBinding = new Binding("Key");

                //set the Source of grouped items
                recyclerAllProducts.ItemsSource = orderList;
            }
            else
            {
                // With no items, a single blank product is shown with grouping turned off, so the
                // list is not empty; the total above has already been computed as 0.
                pendingCart.favoriles = new List<product>();
                pendingCart.favoriles.Add(new product
                {
                    PRDCATSINGLEID = "0",
                    PRD_CODE = "",
                    PRD_BRD_NO = "0",
                    PRD_NAME = "",
                    PRD_DESC = "",
                    PRDGSTRATE = "0",
                    PRDMRP = 0,
                    PRD_DP_NO = "0",
                    PRD_DP_AMT = 0,
                    IMAGENAME = "",
                    QTY = "0",
                    BILLDATE = "",
                    REMARKS = "",
                    AMT = "0",
                    PRDRETNAME = ""                    
                });

                productCart = new ObservableCollection<product>(pendingCart.favoriles);
                recyclerAllProducts.IsGroupingEnabled = false;
                recyclerAllProducts.ItemsSource = productCart;
            }
        }

        /// <summary>
        /// An item is opened only while online. The details page opens once, for the first stored
        /// item whose BILLDATE and PRD_CODE match.
        /// </summary>
        void OnMore(object sender, System.EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // CommandParameter is bound to the cell's product in LoadDataTemplate.
                product prod = (product)((Button)sender).CommandParameter;
                pendingcart pendingcart = Newtonsoft.Json.JsonConvert.DeserializeObject<pendingcart>(_db.pendingCart());
                foreach (var item in pendingcart.favoriles)
                {
                    // Only the first stored item with the same BILLDATE and PRD_CODE triggers
                    // navigation; the break stops any duplicates from opening more pages.
                    if (item.BILLDATE == prod.BILLDATE && item.PRD_CODE == prod.PRD_CODE)
                    {
                        // App.isEdit is set before Details is created.
                        App.isEdit = true;
                        this.Scale = 1;
                        // The tapped product, not the stored copy, is passed to Details and used
                        // as its BindingContext. The push is not awaited.
                        var page = new Details(prod);
                        page.BindingContext = prod;
                        Navigation.PushModalAsync(page);
                        break;
                    }
                }
            }
            else
            {
                DisplayAlert("PelmeLin", "Internet not available", "Ok");
            }
        }

        async void OnRemove(object sender, EventArgs e)
        {
            product prod = (product)((Button)sender).CommandParameter;

            bool answer = await DisplayAlert("PelmeLin", "Do you want delete this item?", "Yes", "No");
            if (answer == true)
            {
                pendingcart pendingcart = Newtonsoft.Json.JsonConvert.DeserializeObject<pendingcart>(_db.pendingCart());

                // The loop runs over a ToList copy, so removing from favoriles during the loop
                // does not break the enumeration. Every stored entry matching BILLDATE and
                // PRD_CODE is removed, and the cart is saved and refreshed after each removal.
                foreach (product _prod in pendingcart.favoriles.ToList())
                {
                    if (_prod.BILLDATE == prod.BILLDATE && _prod.PRD_CODE == prod.PRD_CODE)
                    {
                        // A match has just been found, so favoriles is non-empty whenever this
                        // check runs.
                        if (pendingcart.favoriles.Count() > 0)
                        {
                            pendingcart.favoriles.Remove(_prod);
                            string cartJson = Newtonsoft.Json.JsonConvert.SerializeObject(pendingcart);
                            _db.savePendingCart(cartJson);
                            RefreshData();
                        }
                    }
                }
            }
        }

        async void OnClear(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("PelmeLin", "Do you want clear cart?", "Yes", "No");
            if (answer == true)
            {
                // The stored cart is deleted and the view is rebuilt from whatever pendingCart()
                // returns afterwards.
                _db.deletePendingCart();
                RefreshData();
            }
        }

        void OnSendOrders(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                pendingcart pendingCart = Newtonsoft.Json.JsonConvert.DeserializeObject<pendingcart>(_db.pendingCart());
                // CartOrder opens only with a connection and at least one stored item.
                if (pendingCart != null && pendingCart.favoriles.Count > 0)
                {
                    var page = new CartOrder();
                    Navigation.PushModalAsync(page);
                }
                else
                {
                    DisplayAlert("", "Please add product in your cart", "Ok");
                }
            }
            else
            {
                DisplayAlert("PelmeLin", "Internet not available", "Ok");
            }
        }

        /// <summary>
        /// A list of items that carries a Key for its group header, so a grouped ListView can bind
        /// to it.
        /// </summary>
        public class OrderGroup<K, T> : ObservableCollection<T>
        {
            public K Key { get; private set; }

            public OrderGroup(K key, IEnumerable<T> items)
            {
                Key = key;
                // Items are added to the inner list directly while the group is built, before it
                // is bound, so no change events fire.
                foreach (var item in items)
                    this.Items.Add(item);
            }
        }

        #region DataTemplate
        /// <summary>
        /// Builds one cell per product. It contains an image, the name, code and date labels,
        /// quantity and amount, optional remarks, and the Edit and Remove buttons in two equal
        /// columns.
        /// </summary>
        object LoadDataTemplate()
        {
            var grid = new Grid
            {
                ColumnSpacing = 10, Padding = 5, Margin = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) }
                }
            };

            var editButton = new Button
            {
                Text = "Edit",
                BackgroundColor = Color.Transparent,
                CornerRadius = 20,
                TextColor = (Color)Application.Current.Resources["titleColor"],
                FontFamily = (string)Application.Current.Resources["NormalFont"],
                BorderColor = (Color)Application.Current.Resources["titleColor"],
                BorderWidth = 1
            };
            Grid.SetColumn(editButton, 0);
            // Binding "." hands the whole product to OnMore through CommandParameter.
            editButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // Edit button visibility comes from PRDSTATUS through the stringNull converter with
            // parameter "N"; the image uses the same rule.
            editButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("PRDSTATUS", converter: (Application.Current.Resources["stringNull"] as IValueConverter), converterParameter: "N"));
            editButton.Clicked += OnMore;

            var removeButton = new Button
            {
                Text = "Remove",
                BackgroundColor = Color.Transparent,
                TextColor = Color.Crimson,
                CornerRadius = 20,
                FontFamily = (string)Application.Current.Resources["NormalFont"],
                BorderWidth = 1,
                BorderColor = Color.Crimson
            };
            Grid.SetColumn(removeButton, 1);
            removeButton.Clicked += OnRemove;
            // Like Edit, Remove receives the cell's product, which OnRemove matches against the
            // stored cart.
            removeButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

            grid.Children.Add(editButton);
            grid.Children.Add(removeButton);

            var imageContent = new CachedImage
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 100, WidthRequest = 100,
                DownsampleToViewSize = true,
                Margin = new Thickness(5, 0, 0, 0),
                LoadingPlaceholder = "loading.png",
                ErrorPlaceholder = "noimg.png",
                BitmapOptimizations = false,
                Aspect= Aspect.AspectFit,
                CacheType= FFImageLoading.Cache.CacheType.Memory,
                CacheDuration = new TimeSpan(300, 0, 0, 0)
            };
            imageContent.SetBinding(CachedImage.SourceProperty, new Binding("IMAGENAME"));
            imageContent.SetBinding(VisualElement.IsVisibleProperty, new Binding("PRDSTATUS", converter: (Application.Current.Resources["stringNull"] as IValueConverter), converterParameter: "N"));

            var stackContent = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(5), HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 1 };
            stackContent.Children.Add(imageContent);

            var lbltitle = new Label
            {
                FontSize = 18,
                Font = Font.SystemFontOfSize(18),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                FontFamily = (string)Application.Current.Resources["NormalFont"]
            };
            lbltitle.SetBinding(Label.TextProperty, "PRD_NAME");

            var lblcode = new Label { FontFamily = (string)Application.Current.Resources["NormalFont"], Font = Font.SystemFontOfSize(14), Margin = new Thickness(5, 0, 0, 0), HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            lblcode.SetBinding(Label.TextProperty, new Binding("PRD_CODE", stringFormat: "Code: {0}"));

            var lbltbid = new Label { FontFamily = (string)Application.Current.Resources["NormalFont"], Font = Font.SystemFontOfSize(14), Margin = new Thickness(5, 0, 0, 0), HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            lbltbid.SetBinding(Label.TextProperty, new Binding("BILLDATE", stringFormat: "Date: {0}"));

            var stackBottom1 = new StackLayout { Orientation = StackOrientation.Horizontal };
            var stackBottom = new StackLayout { Orientation = StackOrientation.Vertical, Margin = new Thickness(10, 0, 0, 0), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Spacing = 0 };

            var labelqty = new Label { FontFamily = (string)Application.Current.Resources["NormalFont"], Font = Font.SystemFontOfSize(14), Margin = new Thickness(5, 0, 0, 0), HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center };
            labelqty.SetBinding(Label.TextProperty, new Binding("QTY", stringFormat: "{0} ="));

            var labelamount = new Label { FontFamily = (string)Application.Current.Resources["NormalFont"], HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = Color.Black };
            // The amount text is produced by the Amount converter with parameter "Amt", not by a
            // format string.
            labelamount.SetBinding(Label.TextProperty, new Binding("AMT", converter: (Application.Current.Resources["Amount"] as IValueConverter), converterParameter: "Amt"));
            
            var labelremarks = new Label { FontFamily = (string)Application.Current.Resources["NormalFont"] };
            labelremarks.SetBinding(Label.TextProperty, new Binding("REMARKS", stringFormat: "Remarks : {0}"));
            // The remarks label's visibility is driven by the REMARKS value through stringNull.
            labelremarks.SetBinding(VisualElement.IsVisibleProperty, new Binding("REMARKS", converter: (Application.Current.Resources["stringNull"] as IValueConverter)));

            stackBottom1.Children.Add(labelqty);
            stackBottom1.Children.Add(labelamount);
            stackBottom.Children.Add(lbltitle);
            stackBottom.Children.Add(lblcode);
            stackBottom.Children.Add(lbltbid);
            stackBottom.Children.Add(stackBottom1);
            stackBottom.Children.Add(labelremarks);
            stackBottom.Children.Add(grid);

            stackContent.Children.Add(stackBottom);

            var frm = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = false,
                Padding = 0,
                BackgroundColor = Color.Transparent,
                CornerRadius = 20,
                OutlineColor = (Color)Application.Current.Resources["titleColor3"],
                Margin = new Thickness(5)
            };

            frm.Content = stackContent;

            return new ViewCell { View = frm };
        }
        #endregion
    }
}
