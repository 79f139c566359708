using Plugin.DeviceInfo;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
	public partial class Search : ContentPage
	{
		public DataTemplate LoadDataTemplate()
		{
			// instantiates and styles controls
			// binds them to item values
			// returns complete datatemplate
			return new DataTemplate(() =>
			{
				Label l = new Label
				{
					FontFamily = (string)Application.Current.Resources["BoldFont"],
					MaxLines = 2
				};
				l.SetValue(Grid.ColumnProperty, 1);
				// Resolved against each row's item; an item without Heading leaves the text empty.
				l.SetBinding(Label.TextProperty, new Binding("Heading"));
				l.SetValue(Label.FontProperty, Font.SystemFontOfSize(18));
				l.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
				l.SetValue(Label.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
				l.SetValue(Label.VerticalOptionsProperty, LayoutOptions.Center);
				l.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
				l.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
				l.SetValue(Label.MarginProperty, new Thickness(5, 0, 0, 5));
				l.SetValue(Label.TextColorProperty, Color.White);
				Frame frame = new Frame();
				// Clipping keeps the label inside the 20-unit rounded corners.
				frame.SetValue(Frame.IsClippedToBoundsProperty, true);
				frame.SetValue(Frame.HasShadowProperty, false);
				frame.SetValue(Frame.PaddingProperty, new Thickness(0));
				// A missing resource key here, or for BoldFont or GrayColor, throws when a row is
				// built.
				frame.SetValue(Frame.BackgroundColorProperty, (Color)Application.Current.Resources["titleColor6"]);
				frame.SetValue(Frame.CornerRadiusProperty, (float)(20.0));
				frame.SetValue(Frame.HeightRequestProperty, 30.0);
				frame.SetValue(Frame.OutlineColorProperty, (Color)new OnPlatform<Color>
				{
					Android = (Color)Application.Current.Resources["GrayColor"],
					iOS = (Color)Application.Current.Resources["GrayColor"]
				});
				frame.SetValue(Frame.MarginProperty, (Thickness)new OnPlatform<Thickness>
				{
					Android = new Thickness(5),
					iOS = new Thickness(5)
				});
				frame.Content = l;
				return new ViewCell { View = frame };
			});
		}
	}
}
