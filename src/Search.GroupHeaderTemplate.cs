/*
 * Builds the DataTemplate used for search group headers: each time a header is created, a bold,
 * centered white label bound to the group's Heading value is placed in a rounded, shadowless frame
 * inside a ViewCell. The "BoldFont", "titleColor6" and "GrayColor" application resources must
 * exist when headers are created.
 */
using Plugin.DeviceInfo;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
	public partial class Search : ContentPage
	{
		public DataTemplate LoadGroupHeaderTemplate()
		{
			// instantiates and styles controls
			// binds them to item values
			// returns complete datatemplate
			return new DataTemplate(() =>
			{
				Label heading = new Label
				{
					FontFamily = (string)Application.Current.Resources["BoldFont"],
					MaxLines = 2
				};
				heading.SetValue(Grid.ColumnProperty, 1);
				// The path is resolved against each group's binding context.
				heading.SetBinding(Label.TextProperty, new Binding("Heading"));
				heading.SetValue(Label.FontProperty, Font.SystemFontOfSize(18));
				heading.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
				heading.SetValue(Label.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
				heading.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
				heading.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
				heading.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
				// Thickness order is left, top, right, bottom.
				heading.SetValue(Label.MarginProperty, new Thickness(5, 0, 0, 5));
				heading.SetValue(Label.TextColorProperty, Color.White);
				Frame frame = new Frame();
				// Clipping keeps the label inside the rounded corners.
				frame.SetValue(Frame.IsClippedToBoundsProperty, true);
				frame.SetValue(Frame.HasShadowProperty, false);
				frame.SetValue(Frame.PaddingProperty, new Thickness(0));
				frame.SetValue(Frame.BackgroundColorProperty, (Color)Application.Current.Resources["titleColor6"]);
				frame.SetValue(Frame.CornerRadiusProperty, 20f);
				frame.SetValue(Frame.HeightRequestProperty, 30.0);
				frame.SetValue(Frame.OutlineColorProperty, (Color)new OnPlatform<Color>
				{
					Android = (Color)Application.Current.Resources["GrayColor"],
					iOS = (Color)Application.Current.Resources["GrayColor"]
				});
				// OnPlatform converts to the current platform's value.
				frame.SetValue(Frame.MarginProperty, (Thickness)new OnPlatform<Thickness>
				{
					Android = new Thickness(5),
					iOS = new Thickness(5)
				});
				frame.Content = heading;
				return new ViewCell { View = frame };
			});
		}
	}
}
