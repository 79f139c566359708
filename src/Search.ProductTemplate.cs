/*
 * Builds, in code rather than XAML, the list-cell template for product search results on the
 * Search page. CreateProductTemplate returns a DataTemplate whose factory assembles a framed row:
 * a cached product image on the left and a stack of bound text labels on the right.
 * CreateDetailLabel and CreateCaptionLabel supply the repeated label styles. GetResource resolves
 * the colors, fonts and value converters, checking the page's resources before the application's.
 */
using System;
using System.ComponentModel;
using System.Net.Http;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
namespace PelmeLin
{
    public partial class Search : ContentPage
    {
        private DataTemplate CreateProductTemplate()
        {
            // The factory runs each time the list needs a new cell, so every cell gets its own
            // controls. All GetResource lookups happen at that point, not when
            // CreateProductTemplate is called, so the resources must be loaded before the list
            // renders.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Padding = new Thickness(0),
                    CornerRadius = 20
                };
                // The gray outline and the 5-unit margin are applied only on Android and iOS;
                // other platforms keep an unoutlined frame with no margin.
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    frame.OutlineColor = (Color)GetResource("GrayColor");
                    frame.Margin = new Thickness(5);
                }

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // The loading placeholder shows while the image downloads and the error
                // placeholder shows if it fails. Cached copies are kept for 500 days.
                var image = new CachedImage
                {
                    HeightRequest = 50,
                    WidthRequest = 60,
                    Aspect = Aspect.Fill,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = "loading.png",
                    ErrorPlaceholder = "noimg.png",
                    BitmapOptimizations = false,
                    CacheDuration = TimeSpan.FromDays(500)
                };
                // Binding paths such as TIMG are resolved against each item the list assigns to
                // the cell, not against the page.
                image.SetBinding(CachedImage.SourceProperty, "TIMG");
                row.Children.Add(image);

                var details = new StackLayout
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0
                };

                var nameLabel = new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black,
                    FontFamily = (string)GetResource("BoldFont")
                };
                nameLabel.SetBinding(Label.TextProperty, "PRD_NAME");
                details.Children.Add(nameLabel);

                var codeLabel = CreateDetailLabel("BoldFont");
                // For example, a PRD_CODE of A12 is displayed as "Code: A12".
                codeLabel.SetBinding(Label.TextProperty, new Binding("PRD_CODE", stringFormat: "Code: {0}"));
                details.Children.Add(codeLabel);

                details.Children.Add(CreateCaptionLabel("Category : ", "CATEGORY"));
                details.Children.Add(CreateCaptionLabel("Sub Category : ", "SUBCATG"));

                var mrpLabel = CreateDetailLabel("NormalFont");
                // MRP first passes through the "Amount" converter with parameter "Amt", and
                // stringFormat is applied to the converter's output, not to the raw value.
                mrpLabel.SetBinding(Label.TextProperty, new Binding("MRP", converter: (IValueConverter)GetResource("Amount"), converterParameter: "Amt", stringFormat: "M.R.P : {0}"));
                // Visibility depends only on what the "stringNull" converter returns for MRP with
                // parameter "N". The rate and discount labels use the same pattern.
                mrpLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("MRP", converter: (IValueConverter)GetResource("stringNull"), converterParameter: "N"));
                details.Children.Add(mrpLabel);

                var rateLabel = CreateDetailLabel("NormalFont");
                rateLabel.SetBinding(Label.TextProperty, new Binding("RATE", converter: (IValueConverter)GetResource("Amount"), converterParameter: "Amt", stringFormat: "Rate : {0}"));
                rateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("RATE", converter: (IValueConverter)GetResource("stringNull"), converterParameter: "N"));
                details.Children.Add(rateLabel);

                var discountLabel = CreateDetailLabel("NormalFont");
                // The discount skips the Amount converter. When DISC is numeric, F2 rounds it to
                // two decimals, so 5 shows as "Discount : 5.00 %".
                discountLabel.SetBinding(Label.TextProperty, new Binding("DISC", stringFormat: "Discount : {0:F2} %"));
                discountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DISC", converter: (IValueConverter)GetResource("stringNull"), converterParameter: "N"));
                details.Children.Add(discountLabel);

                row.Children.Add(details);
                frame.Content = row;

                return new ViewCell { View = frame };
            });
        }

        /// <summary>
        /// Shared style for the smaller detail lines. fontKey must name a font resource, because
        /// the result is cast to string.
        /// </summary>
        private Label CreateDetailLabel(string fontKey)
        {
            return new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                TextColor = (Color)GetResource("BTextColor"),
                FontFamily = (string)GetResource(fontKey)
            };
        }

        /// <summary>
        /// Builds one label from two spans: the fixed caption in the normal font, followed by the
        /// bound value in bold black. For example, it shows "Category : " and then the item's
        /// CATEGORY.
        /// </summary>
        private Label CreateCaptionLabel(string caption, string valuePath)
        {
            var captionSpan = new Span
            {
                Text = caption,
                FontSize = 14,
                FontFamily = (string)GetResource("NormalFont")
            };
            var valueSpan = new Span
            {
                TextColor = Color.Black,
                FontSize = 14,
                FontFamily = (string)GetResource("BoldFont")
            };
            valueSpan.SetBinding(Span.TextProperty, valuePath);

            var formatted = new FormattedString();
            formatted.Spans.Add(captionSpan);
            formatted.Spans.Add(valueSpan);

            return new Label { FormattedText = formatted };
        }

        /// <summary>
        /// Looks up the page's own Resources first and falls back to the application's. A key found
        /// in neither makes the application dictionary's indexer throw instead of returning null.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
