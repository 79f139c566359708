/*
 * Lets the user describe a custom product order (name, quantity, remarks), optionally attach a
 * photo from the camera or gallery, and send it to a web service keyed by the device id. Each time
 * the page appears it asks the server for the cart count and shows the cart badge only when that
 * count is nonzero. Submitting flows from OnSave validation to OnSaveOrder's HTTP GET, then to
 * SaveImage, which fetches FTP settings and uploads the chosen file. The fields _mediaFile and
 * cStream carry the photo from EditImage into that path, and isTap keeps the navigation handlers
 * from running twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using PelmeLin.Services;

namespace PelmeLin
{
    public partial class CustomOrder : ContentPage
    {
        /// <summary>
        /// Shared by Cart_Clicked, Back_Tapped and Home_Clicked; while it is true, a further tap on
        /// any of them returns at once.
        /// </summary>
        private bool isTap = false;
        /// <summary>
        /// Assigned only inside the image-source factories, so it becomes non-null once the preview
        /// has actually opened the photo; OnSaveOrder treats non-null as "there is an image to
        /// upload".
        /// </summary>
        private Stream cStream;
        /// <summary>
        /// The last photo taken or picked; SaveImage uploads from its Path and UploadImageAsync
        /// reads its stream.
        /// </summary>
        private MediaFile _mediaFile;
        public CustomOrder()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            // GetCart is async void and is not awaited, so base.OnAppearing runs while the request
            // is still pending.
            GetCart();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                // Hiding the badge first means any failed request or parse, which ends in the
                // empty catch, leaves it hidden.
                fcart.IsVisible = false;
                var client = new HttpClient();
                string param1 = "unid=" + App.pDeviceId;
                string sresult = await client.GetStringAsync("http://orders.example/adhoc/shop/getCart.aspx?" + param1);
                List<Dictionary<string, object>> res = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(sresult);
                // Expects a JSON array whose first object has CNT, e.g. [{"CNT":"3"}] shows "3"
                // with the badge visible; an empty array or a count above 32767 throws and leaves
                // the badge hidden.
                int c = Int16.Parse(res[0]["CNT"].ToString());
                cart.Text = c.ToString();
                if (c == 0)
                {
                    fcart.IsVisible = false;
                    return;
                }
                fcart.IsVisible = true;
            }
            catch (Exception ex)
            {
            }
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            // Set before the awaited push and cleared after it, so taps that arrive during the
            // transition are ignored.
            isTap = true;
            await Navigation.PushModalAsync(new NavigationPage(new Cart()), false);
            isTap = false;
        }
        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            await Navigation.PopModalAsync();
            isTap = false;
        }
        private async void EditImage(object sender, EventArgs e)
        {
            // Only "Cancel" skips the work; any other result that is not "Camera" takes the
            // gallery branch.
            string action = await DisplayActionSheet(App.pAppName + " Choose Image", "Cancel", null, new string[] { "Camera", "Gallery" });
            if (action != "Cancel")
            {
                try
                {
                    if (action == "Camera")
                    {
                        // The plugin must be initialised before its availability flags are read.
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            DependencyService.Get<IMessage>().ShortAlert("No camera available.");
                            return;
                        }
                       // PhotoSize.MaxWidthHeight with MaxWidthHeight 1024 limits the longer side
                       // to 1024 pixels; the file is named after App.pId inside a folder named
                       // after the app.
                       var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            Directory = App.pAppName,
                            Name = App.pId.ToString() + ".jpg",
                            PhotoSize = PhotoSize.MaxWidthHeight,
                            CustomPhotoSize = 50,
                            CompressionQuality = 80,
                            AllowCropping = true,
                            DefaultCamera = CameraDevice.Front,
                            MaxWidthHeight = 1024
                        });
                        // A null file is what comes back when the user backs out of the camera.
                        if (file == null)
                        {
                            DependencyService.Get<IMessage>().ShortAlert("Cannot Load Image");
                            return;
                        }
                        _mediaFile = file;
                        DependencyService.Get<IMessage>().ShortAlert("Image Loaded Sucessfully");
                        // The factory runs when the Image loads its source and stores the fresh
                        // stream in cStream, which is how the save path later knows a photo was
                        // loaded.
                        img.Source = ImageSource.FromStream(() => 
                        {
                            return cStream = file.GetStream();
                        });
                    }
                    else
                    {
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsPickPhotoSupported)
                        {
                            DependencyService.Get<IMessage>().ShortAlert("Permission not granted to photos.");
                            return;
                        }
                        // PhotoSize.Custom with CustomPhotoSize 80 scales the picked image to 80
                        // percent of its original dimensions.
                        var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Custom,
                            CustomPhotoSize = 80,
                            CompressionQuality=80,
                            SaveMetaData = true,
                        });
                        if (file == null)
                        {
                            DependencyService.Get<IMessage>().ShortAlert("Cannot Load Image");
                            return;
                        }
                        _mediaFile = file;
                        DependencyService.Get<IMessage>().ShortAlert("Image Loaded Sucessfully");
                        img.Source = ImageSource.FromStream(() =>
                        {
                            return cStream = file.GetStream();
                        });
                    }
                }
                catch (Exception ex)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Cannot Load Image");
                }
            }
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, so only one alert appears; a quantity
        /// of "abc" or "0" both parse to zero and fail alike, while "-2" passes. OnSaveOrder is
        /// started without being awaited.
        /// </summary>
        private void OnSave(Object sender, EventArgs e)
        {
            bool isInvalid = false;
            if (String.IsNullOrWhiteSpace(prd_name.Text))
            {
                // DisplayAlert is not awaited; the flag, not the dialog, stops the later checks.
                DisplayAlert(App.pTitle, "Please enter Product Name.", "Ok");
                isInvalid = true;
            }
            if (!isInvalid)
            {
                int qt = 0;
                Int32.TryParse(qty.Text, out qt);
                if (qt == 0)
                {
                    DisplayAlert(App.pTitle, "Please enter Quantity.", "Ok");
                    isInvalid = true;
                }
            }
            if (!isInvalid)
            {
                OnSaveOrder();
            }
        }
        private async void OnSaveOrder()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            try
            {
                var client = new HttpClient();
                string param1 = "unid=" + App.pDeviceId;
                // Name and remarks are URL-escaped; quantity is sent as typed, since OnSave
                // already required it to parse as a nonzero integer.
                param1 += "&prd_name=" + Uri.EscapeDataString(prd_name.Text ?? "");
                param1 += "&remarks=" + Uri.EscapeDataString(remarks.Text ?? "");
                param1 += "&quantity=" + qty.Text;
                param1 += "&rate=";
                var sresult = await client.GetStringAsync("http://orders.example/adhoc/shop/CustomOrder.aspx?" + param1);
                activityIndicator.IsRunning = false;
                List<Dictionary<string, object>> res = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(sresult);
                // A result of "0" means the order was not saved; any other value is used as the
                // image file name, e.g. "1052" uploads as "1052.jpg".
                if (res[0]["result"].ToString() != "0")
                {
                    if(cStream != null)
                    {
                        // The popup is deliberately left showing here because SaveImage shows it
                        // again and hides it itself when the upload finishes or fails.
                        SaveImage(res[0]["result"].ToString());
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortAlert("Thanks you for your Order. We shall get back to you soon.");
                        activityIndicator.IsRunning = false;
                        popup.IsVisible = false;
                    }
                    
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("Details not saved");
                    activityIndicator.IsRunning = false;
                    popup.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
                DependencyService.Get<IMessage>().ShortAlert("Details not saved");
            }
        }
        async void SaveImage(string rbillno)
        {
            try
            {
                popup.IsVisible = true;
                activityIndicator.IsRunning = true;
                var client = new HttpClient();
                // The first row of the type=F response supplies the FTP server, login, password
                // and base path, to which "CORDERS/" is appended.
                var sresult = await client.GetStringAsync("http://orders.example/adhoc/shop/GetDetails.aspx?type=F");
                List<Dictionary<string, object>> res = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(sresult);
                // With an empty list no upload is tried and no message is shown; the popup is
                // simply hidden.
                if (res.LongCount() != 0)
                {
                    // The upload call returns its bool result directly, so the success or error
                    // alert is chosen from that value.
                    if (DependencyService.Get<IFtpWebRequest>()
                        .upload("ftp://" + res[0]["FTPSERVER"].ToString(), _mediaFile.Path, rbillno + ".jpg", res[0]["FTPLOGIN"].ToString(), res[0]["FTPPASSWD"].ToString(), res[0]["FTPUPATH"].ToString() + "CORDERS/"))
                    {
                        DependencyService.Get<IMessage>().ShortAlert("Image Loaded Sucessfully");
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortAlert("Error in Updating Custom Order Image.");
                    }
                }
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
            }
            catch (Exception ex)
            {
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
                DependencyService.Get<IMessage>().ShortAlert("Error in Updating Custom Order Image.");
            }

        }
        /// <summary>
        /// Posts the current photo as the multipart field "file" under the given file name to a
        /// page on the same server; it returns true whenever the post completes without an
        /// exception, whatever the status code or body.
        /// </summary>
        private async Task<bool> UploadImageAsync(string fileName, string urlpage)
        {
            try
            {
                var content = new MultipartFormDataContent();
                content.Add(new StreamContent(_mediaFile.GetStream()), "\"file\"", fileName);
                var httpClient = new HttpClient();
                var httpResponseMessage = await httpClient.PostAsync("http://orders.example/adhoc/shop/" + urlpage, content);
                var response = httpResponseMessage.Content.ReadAsStringAsync().Result;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            // Replacing MainPage discards the whole current navigation stack, including this modal
            // page, so nothing needs to be popped first.
            Application.Current.MainPage = new Dashboard();
            isTap = false;
        }
    }
}
