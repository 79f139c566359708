/*
 * Holds app-wide static settings such as device id, font names, colours, screen size and the
 * service base address, which other pages read. The constructor fills them in before it shows
 * MainPage. Two static helpers go with them: a connectivity check, and a formatter that turns
 * numbers into rupee or plain text and dash-separated dates into short or long date strings.
 */
using Plugin.DeviceInfo;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static string pDeviceId = "";        
        public static string pTitle = "MAD";
        public static string pAppName = "MAD";
        public static string pRegid = "";
        public static string pApnsid = "";
        public static int pAndroid_Version = 5;
        public static int piOS_Version = 5;
        public static int pId = 0;
        public static string cNormalFont = "Poppins-Regular.ttf#Poppins";
        public static string cNormalFontFile = "Poppins-Regular.ttf";
        public static string cBoldFont = "Poppins-SemiBold.ttf#Poppins SemiBold";
        public static int PIC_CROP =  2;
        public static int screenHeight;
        public static int screenWidth;
        public static double ScreenWidth;
        public static double ScreenHeight;
        public static string pNewArrColor = "#a9ceeb";
        public static string pHeaderColor = "#b38b2c";
        public const string pUrl = "http://shop-api.example/adhoc/store/";
        public static string pKey = "";
        public App()
        {
            InitializeComponent();
            // The pages built in code cast the fonts to string: keep this platform's font names.
            Resources["BoldFont"] = (string)(OnPlatform<string>)Resources["BoldFont"];
            Resources["NormalFont"] = (string)(OnPlatform<string>)Resources["NormalFont"];
            pDeviceId = CrossDeviceInfo.Current.Id;

            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Converts the pixel size to device-independent units by dividing by density. For
            // example, 1080 px at density 3 gives (1080 - 0.5) / 3 ≈ 359.83.
            ScreenWidth = (mainDisplayInfo.Width - 0.5) / mainDisplayInfo.Density;
            ScreenHeight = (mainDisplayInfo.Height - 0.5) / mainDisplayInfo.Density;
           
            // Set last, so that the device id, fonts and screen sizes above are already filled in
            // when MainPage is built.
            MainPage = new MainPage();
        }

        public static bool ChkConnection()
        {
            // When the connectivity plugin isn't supported on the device, the method reports
            // connected rather than blocking callers.
            if (!Plugin.Connectivity.CrossConnectivity.IsSupported)
                return true;
            else
                return Plugin.Connectivity.CrossConnectivity.Current.IsConnected;            
        }

        /// <summary>
        /// Type "N" picks a number format by parameter and type "D" reformats a date. Any other
        /// type returns an empty string.
        /// </summary>
        public static string ConvertText(string type, object text, string parameter)
        {
            string result = "";
            if (type == "N")
            {
                var culture = new System.Globalization.CultureInfo("en-IN");
                culture.NumberFormat.CurrencySymbol = "₹";

                if (parameter.ToString() == "Amt")
                    result = String.Format(culture, "{0:c}", text); //₹
                else if (parameter.ToString() == "DbCr")
                {
                    double gtotal = double.Parse(text.ToString());
                    // Blanking the negative sign leaves the suffix alone to show direction.
                    // Positive values get " Cr", while zero and negative values get " Db".
                    culture.NumberFormat.NegativeSign = "";
                    result = String.Format(culture, "{0:c}", gtotal);
                    if (gtotal > 0)
                        result += " Cr";
                    else
                        result += " Db";
                }
                else if (parameter.ToString() == "Num0")
                    result = String.Format(culture, "{0:N0}", text); 
                else
                    result = String.Format(culture, "{0:f2}", text);
            }
            else if (type == "D")
            {
                // Expects day-month-year joined by '-'. For example, "05-03-2024" gives "05/03/24"
                // with "Dt", or "05 Mar 2024" with any other parameter. Text without exactly three
                // parts is returned unchanged.
                string[] date = text.ToString().Split('-');
                if (date.Length == 3)
                {
                    DateTime edt = new DateTime(Int16.Parse(date[2]), Int16.Parse(date[1]), Int16.Parse(date[0]));
                    if (parameter == "Dt")
                        result = edt.ToString("dd/MM/yy");
                    else
                        result = edt.ToString("dd MMM yyyy");
                }
                else
                    result = text.ToString();
            }
            return result;
        }
    }
}
