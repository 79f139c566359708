/*
 * Builds the product detail view in code: a one-cell TableView of labels bound to product fields
 * by path, with a two-button bar below it. LoadProductTemplate assembles the view from the factory
 * helpers, and they all take fonts and colors through GetResource. No binding source is set here,
 * so every path resolves against the BindingContext that the returned view inherits. The optional
 * rows and the separators after them bind their visibility to the same field through the
 * "stringNull" converter, so a row and its line show or hide together.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    public partial class PDetail : ContentPage
    {
        private object LoadProductTemplate()
        {
            // Both converters are fetched once and reused by every binding below, so a missing or
            // wrongly typed resource fails here, before any view is built.
            var stringNull = GetResource<IValueConverter>("stringNull");
            var amount = GetResource<IValueConverter>("Amount");

            var details = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(25, 10, 25, 5)
            };

            var nameLabel = new Label
            {
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontFamily = GetResource<string>("BoldFont"),
                MaxLines = 3,
                WidthRequest = 400,
                HeightRequest = 60
            };
            // MaxLines 3 inside a fixed 60-unit height keeps long names from pushing the rows
            // below further down.
            nameLabel.SetBinding(Label.TextProperty, "PRD_NAME");
            details.Children.Add(nameLabel);

            // Separators go between rows, so each row sits between two one-unit lines.
            details.Children.Add(CreateSeparator());
            details.Children.Add(CreateDetailRow("CODE ", CreateDetailValue(new Binding("PRD_CODE"))));
            details.Children.Add(CreateSeparator());
            details.Children.Add(CreateDetailRow("CATEGORY ", CreateDetailValue(new Binding("CATEGORY"))));
            details.Children.Add(CreateSeparator());
            details.Children.Add(CreateDetailRow("SUB CATEGORY ", CreateDetailValue(new Binding("SUBCATG"))));
            details.Children.Add(CreateSeparator());
            details.Children.Add(CreateDetailRow("SUB SUB CATEGORY ", CreateDetailValue(new Binding("SUBSUBCATG"))));
            details.Children.Add(CreateSeparator());

            // The amount converter formats the value with parameter "Amt". The label's own
            // visibility uses "stringNull" with no parameter, while its row uses parameter "N", so
            // the value appears only when both results allow it.
            var rateValue = CreateDetailValue(new Binding("RATE", converter: amount, converterParameter: "Amt"));
            rateValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("RATE", converter: stringNull));
            rateValue.VerticalOptions = LayoutOptions.Center;
            rateValue.HorizontalTextAlignment = TextAlignment.Start;
            rateValue.VerticalTextAlignment = TextAlignment.Center;
            var rateRow = CreateDetailRow("RATE ", rateValue);
            rateRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("RATE", converter: stringNull, converterParameter: "N"));
            details.Children.Add(rateRow);

            // This separator uses the same binding expression as the rate row, so it hides or
            // shows with the row and leaves no stray line.
            var rateSeparator = CreateSeparator();
            rateSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("RATE", converter: stringNull, converterParameter: "N"));
            details.Children.Add(rateSeparator);

            var mrpValue = CreateDetailValue(new Binding("MRP", converter: amount, converterParameter: "Amt"));
            mrpValue.VerticalOptions = LayoutOptions.Center;
            mrpValue.HorizontalTextAlignment = TextAlignment.Start;
            mrpValue.VerticalTextAlignment = TextAlignment.Center;
            var mrpRow = CreateDetailRow("MRP", mrpValue);
            mrpRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("MRP", converter: stringNull, converterParameter: "N"));
            details.Children.Add(mrpRow);

            var mrpSeparator = CreateSeparator();
            mrpSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("MRP", converter: stringNull, converterParameter: "N"));
            details.Children.Add(mrpSeparator);

            // For a numeric DISC of 12.5, "F2" gives "12.50 %".
            var discountRow = CreateDetailRow("DISCOUNT ", CreateDetailValue(new Binding("DISC", stringFormat: "{0:F2} %")));
            discountRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("DISC", converter: stringNull, converterParameter: "N"));
            details.Children.Add(discountRow);

            var discountSeparator = CreateSeparator();
            discountSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("DISC", converter: stringNull, converterParameter: "N"));
            details.Children.Add(discountSeparator);

            // Unlike the other optional rows, HSN visibility calls the converter with no "N"
            // parameter, matching the rate value label.
            var hsnRow = CreateDetailRow("HSN CODE ", CreateDetailValue(new Binding("HSN_SC")));
            hsnRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("HSN_SC", converter: stringNull));
            details.Children.Add(hsnRow);

            var hsnSeparator = CreateSeparator();
            hsnSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("HSN_SC", converter: stringNull));
            details.Children.Add(hsnSeparator);

            // GST has no fixed decimals, so a value of 18 shows as "18 %".
            var gstRow = CreateDetailRow("GST ", CreateDetailValue(new Binding("GSTTAX", stringFormat: "{0} %")));
            gstRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("GSTTAX", converter: stringNull, converterParameter: "N"));
            details.Children.Add(gstRow);

            var gstSeparator = CreateSeparator();
            gstSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("GSTTAX", converter: stringNull, converterParameter: "N"));
            details.Children.Add(gstSeparator);

            // The whole detail stack is one ViewCell in one TableSection. HasUnevenRows on the
            // table lets that cell grow to fit its content instead of taking a fixed row height.
            var cell = new ViewCell
            {
                View = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { details }
                }
            };

            var table = new TableView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasUnevenRows = true,
                Root = new TableRoot { new TableSection { cell } }
            };

            // EndAndExpand pushes the bar to the bottom of the outer stack. The negative
            // horizontal margin pulls it two units past each side edge.
            var buttons = new Grid
            {
                ColumnSpacing = 2,
                Padding = new Thickness(0),
                BackgroundColor = GetResource<Color>("titleColor3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(-2, 0, -2, 0),
                HeightRequest = 175
            };
            // Two 0.5-star columns share the width equally, so each button gets half the width
            // less the 2-unit column spacing.
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var moreButton = CreateActionButton("More Details");
            Grid.SetColumn(moreButton, 0);
            // Each call to this method builds new buttons, so each template gets its own handler
            // subscriptions.
            moreButton.Clicked += MoreDetails_Clicked;
            buttons.Children.Add(moreButton);

            var bookButton = CreateActionButton("Book Now");
            Grid.SetColumn(bookButton, 1);
            bookButton.Clicked += BookNow_Clicked;
            buttons.Children.Add(bookButton);

            // The table comes first and the buttons second, so the button bar sits under the
            // details.
            return new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { table, buttons }
            };
        }

        /// <summary>
        /// The caption keeps its natural width on the left. The value label's EndAndExpand pushes
        /// it to the right end of the horizontal row.
        /// </summary>
        private StackLayout CreateDetailRow(string caption, Label value)
        {
            var captionLabel = new Label
            {
                Text = caption,
                FontSize = 12,
                FontFamily = GetResource<string>("NormalFont")
            };

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { captionLabel, value }
            };
        }

        /// <summary>
        /// Callers may override the alignment afterwards, as the rate and MRP values do to
        /// start-align and center their text.
        /// </summary>
        private Label CreateDetailValue(Binding binding)
        {
            var label = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = GetResource<string>("BoldFont")
            };
            label.SetBinding(Label.TextProperty, binding);
            return label;
        }

        /// <summary>
        /// A BoxView with a height of one unit draws as a thin horizontal line in the shared gray
        /// color.
        /// </summary>
        private BoxView CreateSeparator()
        {
            return new BoxView
            {
                HeightRequest = 1,
                Color = GetResource<Color>("GrayColor")
            };
        }

        private Button CreateActionButton(string text)
        {
            return new Button
            {
                Text = text,
                BackgroundColor = GetResource<Color>("titleColor"),
                TextColor = Color.White,
                FontFamily = GetResource<string>("BoldFont"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// The page's own Resources are checked first, then the application's. The cast to T throws
        /// if the stored value has another type.
        /// </summary>
        private T GetResource<T>(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return (T)value;
            // If the key is missing from the application dictionary too, the indexer throws
            // instead of returning a default.
            return (T)Application.Current.Resources[key];
        }
    }
}
