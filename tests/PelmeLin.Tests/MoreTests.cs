/*
 * Drives the More tab and the pages it opens through a Rig, which runs the shop server locally and
 * returns the phone's screen as text after each command. Most tests register and confirm phone1 on
 * the server with Approved, so the phone starts on the tabbed pages. They then pick More with "tab
 * 5" and its entries by row number. Server-side effects are checked with Get, picture uploads by
 * reading the Rig's FTP folders, and every test ends with no recorded crashes.
 */
using System.IO;
using Xunit;

namespace PelmeLin.Tests
{
    /// <summary>The More tab and the pages it opens.</summary>
    public class MoreTests
    {
        /// <summary>
        /// A few fixed bytes written to a temp file and handed to the image picker; the tests
        /// compare the uploaded file to them byte for byte, so they only need to match exactly.
        /// </summary>
        private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 0xFF, 0xD9 };

        [Fact]
        public void More_shows_about_terms_shares_takes_suggestions_opens_pages_and_signs_out()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            // Tabs count from 1 as Home, New Arrivals, Search, Accounts, More, so tab 5 is More;
            // its rows used here are 1 About, 8 Terms, 6 share, 7 suggestion, 4 custom order, 3
            // orders and 5 contact.
            rig.Do("tab 5");
            var s = rig.Do("row 1");
            Assert.Contains("page: About_TC \"About Us\"", s);
            Assert.Contains("details: \"Lin Kitchenware Traders supplies cookware", s);
            // Going back before each next row is needed, since row numbers index the More list
            // only while it is the current page.
            rig.Do("tap back.png");
            s = rig.Do("row 8");
            Assert.Contains("page: About_TC \"Terms & Condition\"", s);
            // The expected \\n is a backslash and an n, as the screen dump escapes line breaks
            // inside quoted text.
            Assert.Contains("details: \"1. Prices are ex-warehouse and exclude GST.\\n2. Orders", s);
            rig.Do("tap back.png");

            s = rig.Do("row 6");
            Assert.Contains("opened share: Order kitchenware wholesale from Lin Kitchenware Traders.", s);

            // An empty remark only draws a toast and keeps the form; a typed one is thanked and
            // the page closes, so txtRemarks leaves the screen.
            rig.Do("row 7");
            Assert.Contains("toast: Please enter some title / Description", rig.Do("tap Send"));
            rig.Do("type txtRemarks Please stock glass jars");
            s = rig.Do("tap Send");
            Assert.Contains("toast: Thanks for your valuable Suggestion.", s);
            Assert.DoesNotContain("txtRemarks", s);

            Assert.Contains("page: CustomOrder", rig.Do("row 4"));
            rig.Do("tap back.png");
            Assert.Contains("page: ChangeProfile \"Manage Profile\"", rig.Do("tap Manage Profile"));
            rig.Do("tap back.png");

            // After Ok the phone is back on an empty Register form, and ChkUid answers 250 for the
            // device, the same answer RegisterTests gets after Re Register deletes a registration.
            Assert.Contains("alert: MAD | Are you sure want to Signout?", rig.Do("tap Signout"));
            s = rig.Do("answer Ok");
            Assert.Contains("page: Register", s);
            Assert.Contains("mobno: Entry \"\" (Enter Mobile No.)", s);
            Assert.Contains("\"result\":250", rig.Get("ChkUid.aspx?unid=phone1"));
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void My_orders_lists_orders_and_an_orders_lines()
        {
            using var rig = new Rig();
            rig.Approved();
            // The cart lines are saved straight on the server before Start, so the phone finds
            // them when the orders page loads.
            rig.Get("SaveCart.aspx?unid=phone1&prd_code=P101&prd_name=Aluminium%20Pressure%20Cooker%203%20L&quantity=12&rate=850&prd_unit=PCS");
            rig.Get("SaveCart.aspx?unid=phone1&prd_code=P108&prd_name=Spin%20Mop%20with%20Bucket&quantity=4&rate=690&prd_unit=PCS");
            rig.Start();
            rig.Do("tab 5");
            var s = rig.Do("row 3");
            Assert.Contains("page: Booking", s);
            // Worked totals: 12 × 850 = 10,200 plus 4 × 690 = 2,760 gives ₹12,960.00, and 12 + 4 =
            // 16 pieces over 2 items.
            Assert.Contains($"\"Order Dt.: {Rig.Today}\" | \"Order no.: 1001\" | \"Total Of Items : 2\" | \"Total Quantity : 16\" | \"Amount : ₹12,960.00\"", s);
            s = rig.Do("row 1");
            Assert.Contains("page: BookDetail \"Order No : 1001\"", s);
            Assert.Contains("lstBook: list (2 rows)", s);
            Assert.Contains("\"Aluminium Pressure Cooker 3 L\" | \"CODE : P101\" | \"QTY : 12\" | \"Amount : ₹10,200.00\"", s);
            Assert.Contains("\"Spin Mop with Bucket\" | \"CODE : P108\" | \"QTY : 4\"", s);
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Profile_loads_checks_saves_and_uploads_a_picture()
        {
            // ftp: true starts the FTP server the picture upload writes into.
            using var rig = new Rig(ftp: true);
            rig.Start(rig.Approved());
            rig.Do("tab 5");
            var s = rig.Do("tap Manage Profile");
            Assert.Contains("mobno: Entry \"9876543210\" (Mobile)", s);
            Assert.Contains("email: Entry \"ravi@mail.example\" (Email)", s);
            Assert.Contains("compname: Entry \"Ravi Stores\" (Company)", s);
            Assert.Contains("add1: Editor \"Market Yard\"", s);

            // 012345 has six digits, so the 10-digit check fails; each alert must be answered with
            // Ok before the next typing.
            Assert.Contains("alert: MAD | Please enter a valid 10 digit Mobile No.", rig.Do("type Mobile 012345", "tap Save Profile"));
            rig.Do("answer Ok", "type Mobile 9822098220");
            // ravi@ has nothing after the @ and fails; the later address passes, and the save is
            // read back from getUser.aspx.
            Assert.Contains("alert: MAD | Please enter a valid Email", rig.Do("type Email ravi@", "tap Save Profile"));
            rig.Do("answer Ok", "type Email orders@ravistores.example");
            Assert.Contains("toast: Details Saved successfully.", rig.Do("tap Save Profile"));
            var user = rig.Get("getUser.aspx?unid=phone1");
            Assert.Contains("\"MOBNO\":\"9822098220\"", user);
            Assert.Contains("\"EMAIL\":\"orders@ravistores.example\"", user);

            var photo = Path.Combine(rig.Dir, "me.jpg");
            File.WriteAllBytes(photo, Jpeg);
            Assert.Contains("sheet: MAD Choose Image | buttons: Camera, Gallery, Cancel", rig.Do("tap Edit"));
            // The photo command sets the file the picker returns; answering Camera loads it and
            // shows a Save Image button, which does the upload.
            s = rig.Do($"photo {photo}", "answer Camera");
            Assert.Contains("toast: Image Loaded Sucessfully", s);
            Assert.Contains("saveimg: \"Save Image\"", s);
            Assert.Contains("toast: Image Loaded Sucessfully", rig.Do("tap Save Image"));
            // The server picks the file's name, so the test reads it back to check the image the
            // More page shows after going back.
            var uploaded = Directory.GetFiles(Path.Combine(rig.FtpRoot, "PROFILE"));
            Assert.Single(uploaded);
            Assert.Equal(Jpeg, File.ReadAllBytes(uploaded[0]));
            s = rig.Do("tap back.png");
            Assert.Contains($"userimg: [Image http://shop.example/adhoc/images/PROFILE/{Path.GetFileName(uploaded[0])}]", s);
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Contact_us_shows_the_shop_and_calls_and_browses()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            rig.Do("tab 5");
            // Call Now and web hand off to the dialer and browser, which the screen records as
            // "opened" lines.
            var s = rig.Do("row 5");
            Assert.Contains("page: ContactUS \"Contact Us\"", s);
            Assert.Contains("compname: \"Lin Kitchenware Traders\"", s);
            Assert.Contains("addr: \"12 Market Road, Near Bus Stand, Pune 411002, Maharashtra\"", s);
            Assert.Contains("telno: \"020-24451234\"", s);
            Assert.Contains("email: \"orders@linkitchen.example\"", s);
            Assert.Contains("opened dialer: +919876543210", rig.Do("tap Call Now"));
            Assert.Contains("opened browser: https://www.linkitchen.example", rig.Do("tap web"));
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Custom_order_checks_fields_saves_and_uploads_its_picture()
        {
            using var rig = new Rig(ftp: true);
            rig.Start(rig.Approved());
            rig.Do("tab 5", "row 4");
            // Save Order checks Product Name before Quantity, one alert at a time.
            Assert.Contains("alert: MAD | Please enter Product Name.", rig.Do("tap Save Order"));
            rig.Do("answer Ok", "type Product Name Copper Handi 2 L");
            Assert.Contains("alert: MAD | Please enter Quantity.", rig.Do("tap Save Order"));
            rig.Do("answer Ok", "type Quantity 10");
            // This first save has no picture and makes one order; saving again after picking an
            // image makes a second, and only that save uploads.
            Assert.Contains("toast: Thanks you for your Order. We shall get back to you soon.", rig.Do("tap Save Order"));

            var photo = Path.Combine(rig.Dir, "handi.jpg");
            File.WriteAllBytes(photo, Jpeg);
            Assert.Contains("sheet: MAD Choose Image | buttons: Camera, Gallery, Cancel", rig.Do("tap img"));
            Assert.Contains("toast: Image Loaded Sucessfully", rig.Do($"photo {photo}", "answer Gallery"));
            Assert.Contains("toast: Image Loaded Sucessfully", rig.Do("tap Save Order"));
            var uploaded = Directory.GetFiles(Path.Combine(rig.FtpRoot, "CORDERS"));
            Assert.Single(uploaded);
            Assert.Equal("1002.jpg", Path.GetFileName(uploaded[0])); // named after the second order's number
            Assert.Equal(Jpeg, File.ReadAllBytes(uploaded[0]));

            // With the proxy pointed at a closed port the save fails and the page shows a toast
            // instead of crashing.
            rig.Reachable(false);
            Assert.Contains("toast: Details not saved", rig.Do("tap Save Order"));
            Assert.Empty(rig.Crashes);
        }
    }
}
