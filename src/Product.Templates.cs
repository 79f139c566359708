/*
 * Supplies the cell factories for the Product page's lists. The related-item and group-header
 * loaders each return a new instance of a ready-made cell class. The product loader builds its
 * cell in code: a rounded frame holding a two-column grid, with a cached image on the left and a
 * stack of labels bound to the row's fields on the right. Colours, fonts and value converters are
 * looked up by key in the application resources each time a cell is built, so those keys must be
 * registered before any list creates a row.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    public partial class Product : ContentPage
    {
        /// <summary>
        /// The loaders of the page's list templates; InitializeComponent hands each the template,
        /// list, layouts and page it serves.
        /// </summary>
        private abstract class TemplateLoader
        {
            internal object[] parentValues;
            internal Product root;
        }

        private sealed class RelatedGroupHeaderTemplate : TemplateLoader
        {
            /// <summary>
            /// A new cell is returned on every call, so each row or header gets its own instance
            /// rather than sharing one.
            /// </summary>
            internal object LoadDataTemplate() => new RelatedGroupHeaderCell();
        }

        private sealed class RelatedItemTemplate : TemplateLoader
        {
            internal object LoadDataTemplate() => new RelatedItemCell();
        }

        private sealed partial class ProductItemTemplate : TemplateLoader
        {
            /// <summary>
            /// Builds a fresh view tree per call; the bindings resolve against whatever
            /// BindingContext the list assigns to the cell, normally the row's item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var frame = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Padding = new Thickness(0),
                    CornerRadius = 20f
                };
                // Both platform branches read the same resource key, so Android and iOS get the
                // same outline colour.
                frame.OutlineColor = new OnPlatform<Color>
                {
                    Android = (Color)FindResource("GrayColor"),
                    iOS = (Color)FindResource("GrayColor")
                };
                frame.Margin = new OnPlatform<Thickness>
                {
                    Android = new Thickness(5),
                    iOS = new Thickness(5)
                };

                // The padding of 5 here adds to the frame's 5-unit margin, giving the visible
                // inset around each row.
                var grid = new Grid
                {
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnSpacing = 2
                };
                // The image column is a fixed 90 units wide; the star column gives all remaining
                // width to the text details.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // An 80-wide image plus its 5-unit left margin fills 85 of the 90-unit column.
                // DownsampleToViewSize decodes the bitmap at roughly that view size rather than
                // full resolution.
                var image = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 50,
                    WidthRequest = 80,
                    DownsampleToViewSize = true,
                    Margin = new Thickness(5, 0, 0, 0),
                    LoadingPlaceholder = ImageSource.FromFile("loading.png"),
                    ErrorPlaceholder = ImageSource.FromFile("noimg.png"),
                    CacheDuration = TimeSpan.FromDays(500),
                    BitmapOptimizations = false
                };
                // The image source comes from the row's TIMG value; the placeholder files show
                // while it loads or if it fails.
                image.SetBinding(CachedImage.SourceProperty, "TIMG");
                Grid.SetColumn(image, 0);
                grid.Children.Add(image);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0
                };
                Grid.SetColumn(details, 1);

                var nameLabel = new Label
                {
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    TextColor = (Color)FindResource("BTextColor"),
                    FontFamily = (string)FindResource("BoldFont")
                };
                nameLabel.SetBinding(Label.TextProperty, "PRD_NAME");
                details.Children.Add(nameLabel);

                var codeLabel = CreateDetailLabel((string)FindResource("BoldFont"));
                // For a PRD_CODE of A12 the label reads "Code: A12".
                codeLabel.SetBinding(Label.TextProperty, new Binding("PRD_CODE", stringFormat: "Code: {0}"));
                details.Children.Add(codeLabel);

                var mrpLabel = CreateDetailLabel((string)FindResource("NormalFont"));
                // The Amount converter runs first with parameter "Amt", then the format wraps its
                // output, so the text is "M.R.P : " followed by the converted amount.
                mrpLabel.SetBinding(Label.TextProperty, new Binding("MRP", BindingMode.Default, (IValueConverter)FindResource("Amount"), "Amt", "M.R.P : {0}"));
                // Visibility comes from the same MRP value passed through the stringNull converter
                // with parameter "N".
                mrpLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("MRP", BindingMode.Default, (IValueConverter)FindResource("stringNull"), "N"));
                details.Children.Add(mrpLabel);

                var rateLabel = CreateDetailLabel((string)FindResource("NormalFont"));
                rateLabel.SetBinding(Label.TextProperty, new Binding("RATE", BindingMode.Default, (IValueConverter)FindResource("Amount"), "Amt", "Rate : {0}"));
                rateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("RATE", BindingMode.Default, (IValueConverter)FindResource("stringNull"), "N"));
                details.Children.Add(rateLabel);

                var discountLabel = CreateDetailLabel((string)FindResource("NormalFont"));
                // No converter is used here; for a numeric DISC of 12.5 the text is "Discount :
                // 12.50 %".
                discountLabel.SetBinding(Label.TextProperty, new Binding("DISC", stringFormat: "Discount : {0:F2} %"));
                discountLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DISC", BindingMode.Default, (IValueConverter)FindResource("stringNull"), "N"));
                details.Children.Add(discountLabel);

                // The stack joins the grid only after all four labels are added, and it sits in
                // column 1 as set above.
                grid.Children.Add(details);
                frame.Content = grid;
                cell.View = frame;
                return cell;
            }

            /// <summary>
            /// The secondary labels share size, colour, alignment and margin; only the font family
            /// varies between the code line and the price lines.
            /// </summary>
            private static Label CreateDetailLabel(string fontFamily)
            {
                return new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                    TextColor = (Color)FindResource("BTextColor"),
                    FontFamily = fontFamily
                };
            }

            /// <summary>
            /// Returns null when there is no current application, when it has no resource
            /// dictionary, or when the key is absent, because TryGetValue then leaves its out value
            /// at null.
            /// </summary>
            private static object FindResource(string key)
            {
                object value = null;
                if (Application.Current != null && Application.Current.Resources != null)
                    Application.Current.Resources.TryGetValue(key, out value);
                return value;
            }
        }
    }
}
