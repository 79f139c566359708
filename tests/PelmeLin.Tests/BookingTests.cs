/*
 * Drives the app through a Rig as an approved device, opens the first aluminium cooker (P101, MOQ
 * 6, ₹850) and checks booking and the cart. It covers the quantity rules against the MOQ, the
 * amount shown while typing, the cart badge and the count that getCart.aspx returns for phone1. It
 * also covers editing, removing, clearing and sending the cart, online and offline. Each test
 * builds its own Rig, which the using statement disposes, and ends by asserting that Rig.Crashes
 * is empty.
 */
using Xunit;

namespace PelmeLin.Tests
{
    /// <summary>Booking a product and the pending cart.</summary>
    public class BookingTests
    {
        /// <summary>Home → Cookware → Pressure Cookers → Aluminium Cookers → the first product (P101, MOQ 6, ₹850).</summary>
        private static string OpenCooker(Rig rig) => rig.Do("row 1", "row 1", "row 1", "row 1");

        [Fact]
        public void Booking_checks_quantity_shows_amount_saves_and_refuses_a_second_booking()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            OpenCooker(rig);
            var s = rig.Do("tap Book Now");
            Assert.Contains("prdcode: \"P101\"", s);
            Assert.Contains("moq: \"6\"", s);
            Assert.Contains("qty: Entry \"\" (Quantity)", s);
            // Saving with an empty quantity raises an alert and books nothing, and the alert has
            // to be answered before the next step can type.
            Assert.Contains("alert: MAD | Please enter Quantity.", rig.Do("tap Save"));
            rig.Do("answer Ok");
            // The amount follows the typed quantity before Save is tapped: 12 × 850 = 10200.00.
            Assert.Contains("amt: \"= ₹ 10200.00\"", rig.Do("type qty 12"));

            // A valid save shows the toast, moves the badge to 1 and closes the quantity entry,
            // and the server's count for phone1 becomes 1.
            s = rig.Do("tap Save");
            Assert.Contains("toast: Booking Done Successfully!", s);
            Assert.Contains("bar: cart: \"1\"", s);
            Assert.DoesNotContain("qty: Entry", s);
            Assert.Contains("\"CNT\":1", rig.Get("getCart.aspx?unid=phone1"));

            // A second Book Now for the same code is refused by a toast before any quantity entry
            // opens.
            s = rig.Do("tap Book Now");
            Assert.Contains("toast: Item already exists in the cart.", s);
            Assert.DoesNotContain("qty: Entry", s);
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Booking_refuses_quantities_below_the_moq_or_not_a_multiple_of_it()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            OpenCooker(rig);
            // 4 is below the MOQ of 6, and 8 reaches it but is not a multiple of 6. In both cases
            // the entry stays open with the typed value and the server count stays 0.
            rig.Do("tap Book Now", "type qty 4");
            Assert.Contains("toast: Minimum order quantity for this product is 6. Please add more quantity", rig.Do("tap Save"));
            rig.Do("type qty 8");
            var s = rig.Do("tap Save");
            Assert.Contains("toast: Enter Quantity in Multiple of 6", s);
            Assert.Contains("qty: Entry \"8\"", s);
            Assert.Contains("\"CNT\":0", rig.Get("getCart.aspx?unid=phone1"));

            // 12 passes both checks (2 × 6), so the only failure left is the unreachable server,
            // which must end in a toast and not a crash.
            rig.Reachable(false); // the request fails
            Assert.Contains("toast: Booking Failed. Please try again.", rig.Do("type qty 12", "tap Save"));
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Cart_adds_edits_removes_clears_and_sends_an_order_but_not_offline()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            OpenCooker(rig);
            // Add to Cart with no quantity gives a different alert from the Save of the booking
            // tests.
            Assert.Contains("alert: Alert | Quantity must be greater than zero", rig.Do("tap Book Now", "tap Add to Cart"));
            Assert.Contains("bar: cart: \"1\"", rig.Do("answer Ok", "type qty 6", "tap Add to Cart"));
            // The second card is P102 at ₹1040, so the cart then holds two lines.
            var s = rig.Do("swipe 2 cview", "tap Book Now", "type qty 12", "tap Add to Cart");
            Assert.Contains("bar: cart: \"2\"", s);
            Assert.DoesNotContain("qty: Entry", s);

            s = rig.Do("tap cart.png");
            Assert.Contains("page: Cart \"My Cart\"", s);
            Assert.Contains($"-- \"{Rig.Today}\" --", s);
            Assert.Contains("recyclerAllProducts: list (2 rows)", s);
            Assert.Contains("lblAmt: \"17580\"", s); // 6 × 850 + 12 × 1040

            // Edit reopens the first line with its saved 6, and saving 12 rewrites it to 12 × 850
            // = 10200.
            s = rig.Do("tap Edit 1");
            Assert.Contains("page: Details \"Cart Item\"", s);
            Assert.Contains("qty: Entry \"6\"", s);
            s = rig.Do("type qty 12", "tap Save");
            Assert.Contains("page: Cart", s);
            Assert.Contains("\"Code: P101\" | \"Date: " + Rig.Today + "\" | \"12 =\" | \"10200\"", s);
            Assert.Contains("lblAmt: \"22680\"", s); // 12 × 850 + 12 × 1040

            Assert.Contains("alert: PelmeLin | Do you want delete this item?", rig.Do("tap Remove 2"));
            s = rig.Do("answer Yes");
            Assert.Contains("recyclerAllProducts: list (1 rows)", s);
            Assert.Contains("lblAmt: \"10200\"", s);

            // Send Order is refused while offline, and the alert has to be answered before going
            // back online.
            Assert.Contains("alert: PelmeLin | Internet not available", rig.Do("offline", "tap Send Order"));
            rig.Do("answer Ok", "online");
            s = rig.Do("tap Send Order");
            Assert.Contains("page: CartOrder \"Send Order\"", s);
            Assert.Contains("\"Aluminium Pressure Cooker 3 L\"", s);
            // After sending, the cart page lists no product, and the server now counts the one
            // line that was sent.
            s = rig.Do("tap Send");
            Assert.Contains("toast: Order sent successfully!", s);
            Assert.Contains("page: Cart", s);
            Assert.DoesNotContain("\"Code: P10", s);
            Assert.Contains("\"CNT\":1", rig.Get("getCart.aspx?unid=phone1"));

            // The product on screen, P102 (the 5 L cooker), is put in the cart while the same code
            // is also saved on the server directly. Sending is then refused for that item by name.
            rig.Do("tap back.png", "tap Book Now", "type qty 12", "tap Add to Cart", "tap cart.png");
            rig.Get("SaveCart.aspx?unid=phone1&prd_code=P102&prd_name=Cooker&quantity=6&rate=1040&remarks=&prd_unit=PCS");
            s = rig.Do("tap Send Order", "tap Send");
            Assert.Contains("toast: Aluminium Pressure Cooker 5 L: Item already exists in the cart.", s);
            Assert.Contains("lstOrder: list (1 rows)", s); // the server did not take it: it stays pending
            rig.Do("tap Cancel");
            // Clear asks first, and after Yes the total is 0 and no product code is left on the
            // page.
            Assert.Contains("alert: PelmeLin | Do you want clear cart?", rig.Do("tap Clear"));
            s = rig.Do("answer Yes");
            Assert.Contains("recyclerAllProducts: list (1 rows)", s); // the blank placeholder row
            Assert.DoesNotContain("\"Code: P10", s);
            Assert.Contains("lblAmt: \"0\"", s);
            Assert.Empty(rig.Crashes);
        }
    }
}
