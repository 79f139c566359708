using System;
using System.Globalization;
using Xamarin.Forms;

namespace PelmeLin
{
    /// <summary>
    /// Visibility from a value. Parameter "N": hidden for an empty or zero number; "N1": shown only
    /// for an empty or zero number; none: hidden for empty text.
    /// </summary>
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value?.ToString();
            if (parameter == null)
                return !string.IsNullOrWhiteSpace(text);
            bool zero = string.IsNullOrWhiteSpace(text) || (decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal number) && number == 0);
            return parameter.ToString() == "N1" ? zero : !zero;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Formats a number as App.ConvertText("N", value, parameter) does.
    /// </summary>
    public class CurConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return App.ConvertText("N", value, parameter?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Parameter "N": a BACKCOLOR string to its colour, transparent when empty. None: an order line's
    /// STATUS to the colour its remarks are shown in.
    /// </summary>
    public class ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value?.ToString() ?? "";
            if (parameter?.ToString() == "N")
                return string.IsNullOrWhiteSpace(text) ? Color.Transparent : Color.FromHex(text);
            switch (text.Trim().ToUpperInvariant())
            {
                case "PENDING":
                    return Color.Orange;
                case "CANCELLED":
                case "REJECTED":
                    return Color.Red;
                case "":
                    return Color.Black;
                default:
                    return Color.Green;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
