/*
 * Calls App.ConvertText and the App.xaml converters directly, without a Rig, with the kinds and
 * parameters the pages pass. The cases fix the expected rules. "N" amounts get a rupee sign and
 * two decimals, "DbCr" turns the sign into Cr or Db with zero counting as Db, and "Num0" rounds to
 * a whole number with Indian grouping. "D" rewrites dd-MM-yyyy dates, and an unknown kind gives an
 * empty string.
 */
using System.Globalization;
using Xamarin.Forms;
using Xunit;

namespace PelmeLin.Tests
{
    /// <summary>
    /// App.ConvertText and the converters of App.xaml, with the values and parameters the pages give them.
    /// </summary>
    public class ConverterTests
    {
        [Fact]
        public void ConvertText_formats_numbers_by_parameter()
        {
            Assert.Equal("₹1,234.50", App.ConvertText("N", 1234.5m, "Amt"));
            Assert.Equal("₹250.00 Cr", App.ConvertText("N", 250m, "DbCr"));
            Assert.Equal("₹250.00 Db", App.ConvertText("N", -250m, "DbCr"));
            Assert.Equal("₹0.00 Db", App.ConvertText("N", 0m, "DbCr"));
            // A numeric string is handled like a number, so "-1250" gives ₹1,250.00 Db.
            Assert.Equal("₹1,250.00 Db", App.ConvertText("N", "-1250", "DbCr"));
            Assert.Equal("1,23,457", App.ConvertText("N", 123456.7m, "Num0"));
            // An empty parameter gives two decimals with no sign, rounding 12.345 up to 12.35.
            Assert.Equal("12.35", App.ConvertText("N", 12.345m, ""));
            Assert.Equal("", App.ConvertText("X", 1m, "Amt"));
        }

        [Fact]
        public void ConvertText_formats_day_month_year_dates()
        {
            // "Dt" gives dd/MM/yy and an empty parameter gives dd MMM yyyy. A string not in
            // dd-MM-yyyy form comes back unchanged.
            Assert.Equal("05/03/24", App.ConvertText("D", "05-03-2024", "Dt"));
            Assert.Equal("05 Mar 2024", App.ConvertText("D", "05-03-2024", ""));
            Assert.Equal("2024/03/05", App.ConvertText("D", "2024/03/05", "Dt"));
        }

        [Fact]
        public void StringNull_hides_by_parameter()
        {
            var converter = new StringNullOrEmptyBoolConverter();
            // With "N", zero and empty hide (false) and a non-zero amount shows. "N1" reverses
            // this, so 0 shows and "1" hides. With no parameter, null hides and any text shows.
            Assert.Equal(false, converter.Convert(0m, typeof(bool), "N", CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.Convert(12.5m, typeof(bool), "N", CultureInfo.InvariantCulture));
            Assert.Equal(false, converter.Convert("", typeof(bool), "N", CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.Convert(0, typeof(bool), "N1", CultureInfo.InvariantCulture));
            Assert.Equal(false, converter.Convert("1", typeof(bool), "N1", CultureInfo.InvariantCulture));
            Assert.Equal(false, converter.Convert(null, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(true, converter.Convert("Pending", typeof(bool), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void Currency_and_colour_converters_as_the_lists_use_them()
        {
            Assert.Equal("₹99.00", new CurConverter().Convert(99m, typeof(string), "Amt", CultureInfo.InvariantCulture));
            var colour = new ColorConverter();
            // With "N", a value equal to App.pNewArrColor gives #a9ceeb, the highlight the
            // catalogue tests see as #FFA9CEEB, and an empty value gives transparent. With no
            // parameter, order statuses map to colours.
            Assert.Equal(Color.FromHex("#a9ceeb"), colour.Convert(App.pNewArrColor, typeof(Color), "N", CultureInfo.InvariantCulture));
            Assert.Equal(Color.Transparent, colour.Convert("", typeof(Color), "N", CultureInfo.InvariantCulture));
            Assert.Equal(Color.Orange, colour.Convert("Pending", typeof(Color), null, CultureInfo.InvariantCulture));
            Assert.Equal(Color.Red, colour.Convert("Cancelled", typeof(Color), null, CultureInfo.InvariantCulture));
        }
    }
}
