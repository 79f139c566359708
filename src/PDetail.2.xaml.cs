using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
namespace PelmeLin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDetail : ContentPage
    {

        public PDetail()
        {
            try
            {
          
            InitializeComponent();
                cview.IsSwipeEnabled = true;
                cview1.IsEnabled = true;
                cview.IsEnabled = true;
                cview1.IsVisible = false;
                
            if (Application.Current.Properties.ContainsKey("cnt"))
            {
                // Parses the stored count with int.Parse, so a non-numeric value throws and lands
                // in the empty catch below, which also skips the detail load.
                int cart = int.Parse(Application.Current.Properties["cnt"].ToString());
                if (cart <= 0)
                {
                    fcart.IsVisible = false;
                }
                else
                {
                        fcart.IsVisible = true;
                    this.cart.Text = cart.ToString();
                }
            }
            else
            {
                fcart.IsVisible = false;
                }

                // Fire-and-forget: the task is not awaited, so the constructor returns before the
                // server responds and any failure inside the request is not seen by the catch
                // here.
                gotodetail(); // For View more details
        }
            catch(Exception e)
            {

            }
        }

        /// <summary>
        /// Each slide is a cached image bound to PRD_IMG, kept for 500 days, with a bottom margin
        /// of 45, and opens the booking form when tapped.
        /// </summary>
        DataTemplate SliderTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = "loading.png",
                    ErrorPlaceholder = "noimg.png",
                    Margin = new Thickness(0, 0, 0, 45),
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFit,
                    CacheDuration = TimeSpan.FromDays(500)
                };
                image.SetBinding(CachedImage.SourceProperty, "PRD_IMG");
                var tap = new TapGestureRecognizer();
                tap.Tapped += TapGestureRecognizer_Tapped;
                image.GestureRecognizers.Add(tap);
                return new ViewCell { View = image };
            });
        }

        void ToolbarItem_Clicked(object sender, System.EventArgs e)
        {
			// Replaces the root page instead of pushing, so this page is not kept on a back stack.
			Application.Current.MainPage = new MainMenu();
        }

		void OnCartItem_Clicked(object sender, System.EventArgs e)
		{
			Application.Current.MainPage = new Cart();
		}
		public async Task gotodetail()
		{
			using (var client = new HttpClient())
			{
				client.BaseAddress = new Uri(Common.api);
				client.DefaultRequestHeaders
					  .Accept
					  .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

				var postData = new List<KeyValuePair<string, string>>();

				postData.Add(new KeyValuePair<string, string>("prdcode", UserDialogs.prdcode));
               
                var response = await client.PostAsync("/apiv/getPrdDetDet", new FormUrlEncodedContent(postData));

				// Blocks on .Result after the await; the body is read before the status check so
				// it is available either way.
				string msg = response.Content.ReadAsStringAsync().Result;
				if (response.IsSuccessStatusCode)
				{
					var result = JsonConvert.DeserializeObject<List<ProductsCls>>(msg);
					foreach (var items in result)
					{
						// A verbatim string, so these are a literal backslash and "n", not a line
						// break.
						pcatg.Text = items.Prd_catg + @"\n  >>> ";
						psubcatg.Text = items.Prd_subcat +  '\u3003'.ToString() +'\u3003' + '\u3003';
						psubsubcatg.Text =  items.Prd_ssubcat + @"\n  >>> ";
						pprd_code.Text = "#: " + items.PRD_code;
						// Overwrites the shared product code with the one the server returned; the
						// later booking post sends this value.
						UserDialogs.prdcode= items.PRD_code ;
						phead.Text = items.PRD_name;
						pprd_desc.Text = items.PRD_desc;
                        pprd_desc.IsVisible = false;
						prate.Text = "Rs: " + items.PRD_rate;
						if(items.PRD_rate ==0)
						{
							booking.IsVisible = true;
						}
						pmrp.Text = "Rs: " +items.PRD_mrp;
						pdisc.Text = items.PRD_discount;
						pmcarton.Text = items.Prd_carton;
						ppacking.Text = items.Prd_intpack;
						pprd_unit.Text = "Per  "+items.Prd_unit;
						pmoq.Text = "\t" +items.Prd_moq;
						if (items.PRD_mrp== null) { mmrp.IsVisible = false; mmrp1.IsVisible = false; }
						if (items.PRD_discount == "0") { mdisc.IsVisible = false; mdisc1.IsVisible = false; }
						if (items.Prd_carton == "0") { mcart.IsVisible = false; mcart1.IsVisible = false; }
						if (items.Prd_intpack == "0") { inpack.IsVisible = false; inpack1.IsVisible = false; }
						if (items.Prd_moq == "0") { mmoq.IsVisible = false; mmoq1.IsVisible = false; }
						if (items.Prd_unit == null) { punit.IsVisible = false; punit1.IsVisible = false; }
						if (items.PRD_desc == null) { pdesc.IsVisible = false; pdesc1.IsVisible = false; }
						if (items.Prd_youtube == null) { pytb.IsVisible = false;}
						pyoutube.Text = items.Prd_youtube;
						// An empty description skips the image sources entirely, while a null
						// description passes this check.
						if (items.PRD_desc != "")
						{
							if (items.Prd_surl != null)
							{
								cview.ItemsSource = items.Prd_sliders;
                            }
							else
							{
                                // Wraps the single image path in a one-item JSON array so the
                                // second carousel gets a list shaped like the slider data.
                                cview1.ItemsSource = JsonConvert.DeserializeObject<List<ImageString>>("[{\"src\":\"" + items.PRD_img + "\"}]");
							}
						}
						
					}
				}
				}
				// Runs after the request finishes, so it always hides the booking form that the
				// zero-rate check above may have just shown.
				booking.IsVisible = false;
				}
			void OnTap(object sender, System.EventArgs e)
			{
				specification.IsVisible = true;
				return;
			}

			

			void Cancel_Clicked(object sender, System.EventArgs e)
			{
				booking.IsVisible = false;
			}

			void Post_Clicked(object sender, System.EventArgs e)
			{
				// Not awaited, so the form closes at once and a failed post gives no feedback to
				// the user.
				PostBooking();
				booking.IsVisible = false;
			}
			public async Task PostBooking()
			{
				using (var client = new HttpClient())
				{
					client.BaseAddress = new Uri(Common.api);
					client.DefaultRequestHeaders
						  .Accept
						  .Add(new MediaTypeWithQualityHeaderValue("application/json"));//ACCEPT header

					var postData = new List<KeyValuePair<string, string>>();

					postData.Add(new KeyValuePair<string, string>("custid", UserDialogs.userid));
					postData.Add(new KeyValuePair<string, string>("prdcode", UserDialogs.prdcode));
					postData.Add(new KeyValuePair<string, string>("prdname", UserDialogs.prdname));
					postData.Add(new KeyValuePair<string, string>("prdqty", UserDialogs.prdqty));

					// Sends local device time, formatted day:month:year|hours:minutes:seconds|,
					// for example 05:03:2024|14:07:09|.
					var time1 = DateTime.Now.ToString("dd:MM:yyyy|HH:mm:ss|");
					postData.Add(new KeyValuePair<string, string>("nowDT", time1));
					
					var response = await client.PostAsync("/apiv/postBooking", new FormUrlEncodedContent(postData));

					string msg = response.Content.ReadAsStringAsync().Result;
				}
			}
            void qRemarks(object sender, EventArgs e)
            {
                remarks.Text = "";
                qty.Text = "";
                amt.Text="";
                rt.Text="";
                prdname.Text=UserDialogs.prdname;
                prdcode.Text = UserDialogs.prdcode;
                prd_unit.Text=UserDialogs.prdunit+" | "+UserDialogs.prdmoq;
                moq.Text = UserDialogs.prdmoq;
                if(Convert.ToDouble(UserDialogs.prdrate)<=0)
                {
                    remarks.IsVisible = true;
                    billno.IsVisible = false;
                    rt.Text="₹ -";
                    rate.Text="₹ -";
                    amt.Text="₹ -";
                }
                booking.IsVisible = true;

            }
            void dview(object sender, EventArgs e)
            {
                specification.IsVisible = false;
            }

            void Qty_Completed(object sender, EventArgs e)
            {
                // Checks the shared quantity field, while the calculation below reads the text
                // box; the two are separate values.
                if (UserDialogs.prdqty != "")
                {
                    try { 
                        remarks.IsVisible = false;
                        billno.IsVisible = true;
                        if (Convert.ToInt32(qty.Text) > 0)
                        { 
                            // Convert.ToInt32 on the rate text throws on any decimal or on "₹ -",
                            // which the empty catch swallows, leaving the amount unchanged.
                            var b = Convert.ToInt32(qty.Text) * Convert.ToInt32(rate.Text);
                            if (Application.Current.Properties.ContainsKey("igst"))
                            {
                                var igst = Application.Current.Properties["igst"].ToString();
                                // The stored igst value is a percentage; for example qty 10 at
                                // rate 25 gives 250, and igst 18 adds 45 for 295.
                                var a = (Convert.ToDouble(igst) / 100);
                                var c = (a * b);
                                var z = c + b;
                                amt.Text = "₹" + Convert.ToString(z);
                                amt.FontAttributes = FontAttributes.Bold;
                            }
                            else
                            {
                                amt.Text = "₹" + Convert.ToString(b);
                                amt.FontAttributes = FontAttributes.Bold;
                            }
                        }
                        else
                        {
                            amt.Text = "Quantity must be greater than zero";
                        }
                    }
                catch(Exception w)
                { }
                }
                else
                {
                    remarks.IsVisible = true;
                    billno.IsVisible = false;

                }
            }
            void comp(object sender, EventArgs e)
            {
                // Throws on empty or non-numeric quantity text, since there is no try block here.
                if(Convert.ToInt32(qty.Text) > 0)
                {
                    // Shows whatever AddCart returns turned into text in the cart badge.
                    cart.Text = AddCart(null, null).ToString();
                }
                else
                {
                    DisplayAlert("Alert", "Quantity must be greater than zero", "Ok");
                }
            }

            void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
            {
                specification.IsVisible = true;
                // Opens the booking form with cleared fields right after showing the specification
                // panel.
                qRemarks(null, null);
                return;
            }
    }
}
