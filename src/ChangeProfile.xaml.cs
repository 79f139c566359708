/*
 * Lets the user view and edit their profile on a modal page: the constructor loads the saved
 * details, and each appearance refreshes the cart badge. A photo taken with the camera or picked
 * from the gallery is shown at once. It is stored on the server only after Save Image, which sends
 * it by FTP using settings read from the server and then calls a profile update. OnSave checks the
 * mobile number, email and company name in that order and posts the fields only when all pass. The
 * shared isTap flag stops navigation buttons from running twice.
 */
using PelmeLin.Services;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeProfile : ContentPage
    {
        /// <summary>
        /// Set while a navigation handler runs, so a second tap before it finishes returns without
        /// navigating again.
        /// </summary>
        bool isTap;
        /// <summary>
        /// Holds the last stream the image source opened from the chosen photo.
        /// </summary>
        Stream cStream;
        /// <summary>
        /// The photo chosen by OpenCamera or OpenGallery; SaveImage uses its path and
        /// UploadImageAsync its stream, so both expect a successful pick first.
        /// </summary>
        MediaFile _mediaFile;
        public ChangeProfile()
        {
            InitializeComponent();
            // The overlay stays up until GetUser finishes, whether that call succeeds or fails.
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Not awaited: the constructor returns at once and GetUser fills the fields when the
            // response arrives.
            GetUser();
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so the badge is current after returning from the cart
            // page.
            GetCart();
            base.OnAppearing();
        }

        async void GetCart()
        {
            try
            {
                // Hidden first, so any failure below leaves the badge hidden and reports nothing.
                fcart.IsVisible = false;

                var _client = new HttpClient();
                string urlParameters = "unid=" + App.pDeviceId;
                List<Dictionary<string, Object>> lst = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(await _client.GetStringAsync("http://orders.example/adhoc/ambikas/getCart.aspx?" + urlParameters));
                // The first row's CNT is parsed as a short; for example, "3" shows a badge reading
                // 3, and "0" hides it.
                int cnt = short.Parse(lst[0]["CNT"].ToString());
                this.cart.Text = cnt.ToString();
                if (cnt != 0)
                {
                    fcart.IsVisible = true;
                }
                else
                {
                    fcart.IsVisible = false;
                }
            }
            catch (Exception)
            {

            }
        }
        async void GetUser()
        {
            try
            {
                var _client = new HttpClient();
                string urlParameters = "unid=" + App.pDeviceId;
                List<Dictionary<string, Object>> lst = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(await _client.GetStringAsync("http://orders.example/adhoc/ambikas//getuser.aspx?" + urlParameters));
                // An empty IMG value falls back to the bundled placeholder; otherwise the value is
                // loaded as a URI.
                if (string.IsNullOrEmpty(lst[0]["IMG"].ToString()))
                {
                    userimg.Source = ImageSource.FromFile("noimg.png");
                }
                else
                {
                    userimg.Source = ImageSource.FromUri(new Uri(lst[0]["IMG"].ToString()));
                }
                this.mobno.Text = lst[0]["MOBNO"].ToString();
                this.email.Text = lst[0]["EMAIL"].ToString();

                this.compname.Text = lst[0]["COMPNAME"].ToString();
                add1.Text = lst[0]["PAR_ADD1"].ToString();
                this.gstin.Text = lst[0]["GSTIN"].ToString();
                this.remarks.Text = lst[0]["REMARKS"].ToString();

            }
            catch (Exception)
            {
                // Any failure, including an empty result list or a missing key, shows a single
                // retry message and leaves the fields as they were.
                DependencyService.Get<IMessage>().ShortAlert("Please try again later");
            }
            // Placed after the try/catch so the overlay closes on both paths.
            activityIndicator.IsRunning = false;
            popup.IsVisible = false;
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            // The flag is cleared only after the modal push completes.
            if (isTap) { return; }
            else { isTap = true; }
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
            isTap = false;
        }
        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap) { return; }
            else { isTap = true; }
            await Navigation.PopModalAsync();
            isTap = false;
        }

        /// <summary>
        /// Hides the save button until a new photo actually loads; the helper re-shows it only on
        /// success.
        /// </summary>
        async void EditImage(object sender, EventArgs e)
        {
            var choice = await DisplayActionSheet(App.pAppName + " Choose Image", "Cancel", null, "Camera", "Gallery");
            if (choice != "Cancel")
            {
                saveimg.IsVisible = false;
                editimg.IsVisible = true;
                try
                {
                    if (choice == "Camera")
                    {
                        // Both helpers are async void, so these calls return at the helper's first
                        // await, and each helper catches its own exceptions.
                        OpenCamera();
                    }
                    else
                    {
                        OpenGallery();
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        private async void OpenCamera()
        {
            try
            {
                // The media plugin must be initialized before its capability flags and capture
                // calls are used.
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    DependencyService.Get<IMessage>().ShortAlert("No camera available.");
                    return;
                }
                // Stores the photo under the app-name directory as the user id plus ".jpg",
                // prefers the front camera, and limits the larger side to 500 at quality 50.
                MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = App.pAppName,
                    Name = App.pId.ToString() + ".jpg",
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    CustomPhotoSize=50,
                    RotateImage=false,
                    CompressionQuality = 50,
                    DefaultCamera=Plugin.Media.Abstractions.CameraDevice.Front,
                    MaxWidthHeight = 500
                });
                _mediaFile = file;
                // A null result, such as a cancelled capture, leaves Save hidden and Edit showing.
                if (_mediaFile == null)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Cannot Load Image");
                    return;
                }
                saveimg.IsVisible = true;
                editimg.IsVisible = false;

                DependencyService.Get<IMessage>().ShortAlert("Image Loaded Sucessfully");


                // The factory reopens the photo stream each time the image loads, and keeps the
                // latest stream in cStream.
                userimg.Source = ImageSource.FromStream(() =>
                {
                    return cStream = _mediaFile.GetStream();
                });

            }
            catch (Exception ex)
            {
            }
        }

        private async void OpenGallery()
        {
            try
            {
                await CrossMedia.Current.Initialize();

                // Only support for picking is checked here; no camera is needed for the gallery.
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Permission not granted to photos.");
                    return;
                }
                // Scales the picked photo to 50 percent at quality 50 and keeps its metadata.
                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Custom,
                    CustomPhotoSize = 50,
                    RotateImage = false,
                    CompressionQuality = 50,
                    SaveMetaData = true
                });
                _mediaFile = file;
                if (_mediaFile == null)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Cannot Load Image");
                    return;
                }
                DependencyService.Get<IMessage>().ShortAlert("Image Loaded Sucessfully");
                saveimg.IsVisible = true;
                editimg.IsVisible = false;

                userimg.Source = ImageSource.FromStream(() =>
                {
                    return cStream = _mediaFile.GetStream();
                });

            }
            catch (Exception ex)
            {
            }
        }
        async void SaveImage(object sender, EventArgs e)
        {
            try
            {
                popup.IsVisible = true;
                activityIndicator.IsRunning = true;
                var _client = new HttpClient();
                List<Dictionary<string, Object>> lst;
                // type=F returns the FTP server, login, password and upload path used below.
                lst = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(await _client.GetStringAsync("http://orders.example/adhoc/ambikas/GetDetails.aspx?type=F"));
                // With no settings row, nothing is uploaded and no message appears, but the
                // overlay still closes.
                if (lst.LongCount() != 0)
                {
                    // Uploads the local file as the user id plus ".jpg" into the PROFILE/ folder
                    // under the configured path, so a new photo replaces the old one of the same
                    // name.
                    if (DependencyService.Get<IFtpWebRequest>().upload("ftp://" + lst[0]["FTPSERVER"].ToString(), _mediaFile.Path, App.pId.ToString() + ".jpg", lst[0]["FTPLOGIN"].ToString(), lst[0]["FTPPASSWD"].ToString(), lst[0]["FTPUPATH"].ToString() + "PROFILE/"))
                    {
                        // The profile update runs only after a successful upload; a result of "1"
                        // means it was accepted.
                        lst = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(await _client.GetStringAsync("http://orders.example/adhoc/ambikas/UpdateProfile.aspx?unid=" + App.pDeviceId));
                        if (lst[0]["result"].ToString() == "1")
                        {
                            DependencyService.Get<IMessage>().ShortAlert("Image Loaded Sucessfully");
                        }
                        else
                        {
                            // Clearing the preview shows that the server does not hold this photo.
                            userimg.Source = null;
                            DependencyService.Get<IMessage>().ShortAlert("Error in Updating Profile.");
                        }
                    }
                    else
                    {
                        userimg.Source = null;
                        DependencyService.Get<IMessage>().ShortAlert("Error in Updating Profile.");
                    }
                }
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
            }
            catch (Exception ex)
            {
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
                DependencyService.Get<IMessage>().ShortAlert("Error in Updating Profile.");
            }
            // Both outcomes restore the Edit button, so a failed save needs a new pick before Save
            // shows again.
            saveimg.IsVisible = false;
            editimg.IsVisible = true;
        }
        async Task<bool> UploadImageAsync(string fileName, string urlpage)
        {
            try
            {
                var content = new MultipartFormDataContent();
                // Sends the photo under the quoted form field name "file" with the given file
                // name.
                content.Add(new StreamContent(_mediaFile.GetStream()), "\"file\"", fileName);
                var httpClient = new HttpClient();

                var uploadResponse = await httpClient.PostAsync("http://orders.example/adhoc/ambikas/" + urlpage, content);
                // The response text is read but does not change the result: true means the post
                // finished without an exception, whatever the status code.
                var serverResponse = uploadResponse.Content.ReadAsStringAsync().Result;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void OnSave(object sender, EventArgs e)
        {
            // Checks run in order and stop at the first failure, so only one alert appears per
            // attempt.
            bool isInvalid = false;
            if (String.IsNullOrWhiteSpace(mobno.Text))
            {
                DisplayAlert(App.pTitle, "Please enter Mobile No.", "Ok");
                isInvalid = true;
            }
            else if (mobno.Text.Substring(0, 1) == "0" || mobno.Text.Substring(0, 1) == "+" || mobno.Text.Length <= 9 || !mobno.Text.All(char.IsDigit))
            {
                DisplayAlert(App.pTitle, "Please enter a valid 10 digit Mobile No. It should not start with 0 or + ", "Ok");
                isInvalid = true;
            }
            if (!isInvalid)
            {
                // Email is optional; it is checked only when something is entered.
                if (!String.IsNullOrEmpty(email.Text))
                {
                    string emailexp = email.Text;
                    try
                    {
                        // Matches either a quoted local part or an unquoted one that starts and
                        // ends with a letter or digit and has no two dots together, then either a
                        // bracketed IPv4 literal or a dotted domain name, ignoring case.
                        isInvalid = !System.Text.RegularExpressions.Regex.IsMatch(emailexp,
                        @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                        @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-0-9a-z]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));

                    }
                    catch (System.Text.RegularExpressions.RegexMatchTimeoutException)
                    {
                        // A match that runs past 250 ms counts as invalid rather than throwing.
                        isInvalid = true;
                    }
                    if (isInvalid)
                    {
                        DisplayAlert(App.pTitle, "Please enter a valid Email", "Ok");
                        isInvalid = true;
                    }
                }
            }

            if (!isInvalid)
            {

                if (string.IsNullOrWhiteSpace(compname.Text))
                {
                    DisplayAlert(App.pTitle, "Please enter a valid Company Name.", "Ok");
                    isInvalid = true;
                }
                else if (compname.Text.Length < 5)
                {
                    DisplayAlert(App.pTitle, "Please enter a valid Company Name.", "Ok");
                    isInvalid = true;
                }
            }
            if (!isInvalid)
            {
                OnSaveUser();
            }
        }
        async void OnSaveUser()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            try
            {
                var _client = new HttpClient();
                string urlParameters = "unid=" + App.pDeviceId;
                // Each value is URL-encoded before it is added to the query string.
                urlParameters = urlParameters + "&email=" + HttpUtility.UrlEncode(email.Text);
                urlParameters = urlParameters + "&compname=" + HttpUtility.UrlEncode(compname.Text);
                urlParameters = urlParameters + "&remarks=" + HttpUtility.UrlEncode(remarks.Text);
                urlParameters = urlParameters + "&mobno=" + HttpUtility.UrlEncode(mobno.Text);
                string s = add1.Text ?? "";
                // Line breaks in the address become spaces, so the server receives the address as
                // one line.
                s = s.Replace(Environment.NewLine, " ");
                urlParameters = urlParameters + "&par_add1=" + HttpUtility.UrlEncode(s);
                urlParameters = urlParameters + "&gstin=" + HttpUtility.UrlEncode(gstin.Text);
                string json = await _client.GetStringAsync("http://orders.example/adhoc/ambikas/UpdateUser.aspx?" + urlParameters);
                List<Dictionary<string, Object>> lst;
                lst = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);

                activityIndicator.IsRunning = false;
                // A result of "1" means the server saved the details; any other value, or a
                // failure to parse, shows "Details not saved".
                if (lst[0]["result"].ToString() == "1")
                {
                    DependencyService.Get<IMessage>().ShortAlert("Details Saved successfully.");
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("Details not saved");
                }
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().ShortAlert("Details not saved");
            }
            // Repeated here because the success path stops only the spinner, and the failure path
            // needs both cleanup steps.
            activityIndicator.IsRunning = false;
            popup.IsVisible = false;

        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap) { return; }
            else { isTap = true; }
            // Replacing the main page discards this modal stack rather than popping it.
            Application.Current.MainPage = new Dashboard();
            // The swap is synchronous, so the flag is cleared straight away.
            isTap = false;
        }
    }
}
