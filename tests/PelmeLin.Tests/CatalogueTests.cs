/*
 * Walks the catalogue through a Rig as an approved device. It covers the home page's grouped
 * categories, banners, cart badge, search, WhatsApp link and exit prompt, then the three category
 * levels down to a product list. It also covers product search, new arrivals with their unseen
 * highlight, and the detail page with its cards, details popup, YouTube link and full-size
 * picture. Assertions read the screen text Rig renders, where group headings appear as "--" lines
 * and rows are numbered.
 */
using Xunit;

namespace PelmeLin.Tests
{
    /// <summary>Browsing the catalogue: categories, their levels, product lists, new arrivals, a product.</summary>
    public class CatalogueTests
    {
        [Fact]
        public void Home_shows_grouped_categories_banners_badge_filters_opens_whatsapp_and_asks_before_exit()
        {
            using var rig = new Rig();
            rig.Approved();
            // One line is saved on the server before Start, so the home page opens with the badge
            // at 1 without any tap.
            rig.Get("SaveCart.aspx?unid=phone1&prd_code=P108&prd_name=Spin%20Mop&quantity=2&rate=690&prd_unit=PCS");
            var s = rig.Start();
            Assert.Contains("lstCatg: list (4 rows)", s);
            Assert.Contains("-- \"Popular Categories\" --", s);
            Assert.Contains("-- \"More to Explore\" --", s);
            Assert.Contains("catg/cookware.jpg", s);
            Assert.Contains("banner: cards 1/2", s);
            Assert.Contains("\"Festive Cooker Offer\"", s);
            Assert.Contains("bar: cart: \"1\"", s);

            // "cook" narrows the four categories to one, and the storage image is gone.
            s = rig.Do("type Search cook");
            Assert.Contains("lstCatg: list (1 rows)", s);
            Assert.DoesNotContain("catg/storage.jpg", s);
            s = rig.Do("tap whatsapp.png");
            // The pattern accepts the launcher address with or without a slash before the query.
            Assert.Matches(@"opened launcher: whatsapp://send/?\?phone=919876543210", s);

            // Back asks before exiting, and answering No leaves the category page open and the
            // phone not closed.
            Assert.Contains("alert: MAD | Do you want to exit? | buttons: Yes, No", rig.Do("back"));
            s = rig.Do("answer No");
            Assert.Contains("page: Category", s);
            Assert.False(rig.Phone.Closed);

            // The second banner card is the dinner sets offer, and tapping its image opens a
            // SubSubCatg page directly.
            Assert.Contains("\"New Dinner Sets\"", rig.Do("swipe 2 banner"));
            s = rig.Do("tap dinnersets.jpg");
            Assert.Contains("page: SubSubCatg \"Dinner Sets\"", s);
            Assert.Contains("\"Melamine Sets\"", s);
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Category_filter_keeps_each_match_under_its_group()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            // "WARE" matches Cookware and Tableware in any case. The pattern requires each match
            // under its own heading, numbered 1 and 2 across both groups.
            var s = rig.Do("type Search WARE");
            Assert.Contains("lstCatg: list (2 rows)", s);
            Assert.Matches(@"-- ""Popular Categories"" --\s+1\. \[Image \S+/catg/cookware\.jpg\]\s+-- ""More to Explore"" --\s+2\. \[Image \S+/catg/tableware\.jpg\]", s);
            // A search with no match gives zero rows, and an empty search brings back all four.
            Assert.Contains("lstCatg: list (0 rows)", rig.Do("type Search zz"));
            Assert.Contains("lstCatg: list (4 rows)", rig.Do("type Search"));
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Category_opens_sub_categories_then_sub_sub_categories_then_products()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            // Each "row 1" takes the first entry of the level shown. The final "row 2" picks Steel
            // Cookers, whose only product is P103.
            var s = rig.Do("row 1");
            Assert.Contains("page: SubCatg \"Cookware\"", s);
            Assert.Contains("\"Pressure Cookers\"", s);
            Assert.Contains("\"Pans and Kadai\"", s);
            s = rig.Do("row 1");
            Assert.Contains("page: SubSubCatg \"Pressure Cookers\"", s);
            Assert.Contains("\"Aluminium Cookers\"", s);
            Assert.Contains("\"Steel Cookers\"", s);
            s = rig.Do("row 2");
            Assert.Contains("page: Product \"Steel Cookers\"", s);
            Assert.Contains("lstProduct: list (1 rows)", s);
            Assert.Contains("\"Steel Pressure Cooker 3 L\" | \"Code: P103\"", s);
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Product_list_filters_and_opens_and_new_arrivals_show_related_with_unseen_highlighted()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            var s = rig.Do("row 1", "row 1", "row 1");
            Assert.Contains("page: Product \"Aluminium Cookers\"", s);
            Assert.Contains("lstProduct: list (2 rows)", s);
            // "5 L" leaves only P102 of the two aluminium cookers.
            s = rig.Do("type Search 5 L");
            Assert.Contains("lstProduct: list (1 rows)", s);
            Assert.Contains("\"Code: P102\"", s);
            Assert.Contains("page: PDetail \"Aluminium Pressure Cooker 5 L\"", rig.Do("row 1"));

            // Two backs reach the home page, where New Arrivals opens a product page with new
            // items first (P101 and P103, highlighted) and related ones after them (P102, with no
            // tag).
            s = rig.Do("tap back.png", "tap back.png", "tap New Arrivals");
            Assert.Contains("page: Product \"New Arrivals\"", s);
            // Unseen new arrivals are highlighted; related products are not.
            Assert.Matches(@"-- ""New Arrivals"" --\s+1\. .*""Code: P101"".* \[background #FFA9CEEB\]\s+2\. .*""Code: P103"".* \[background #FFA9CEEB\]\s+-- ""Related Products"" --\s+3\. .*""Code: P102""[^\[]*\n", s + "\n");

            // Opening P101 marks it seen. On return, "[^\[]*\n" asserts that row 1 has no
            // bracketed tag left while row 2 still has its background.
            Assert.Contains("page: PDetail \"Aluminium Pressure Cooker 3 L\"", rig.Do("row 1"));
            s = rig.Do("tap back.png");
            Assert.Contains("page: Product \"New Arrivals\"", s);
            Assert.Matches(@"1\. .*""Code: P101""[^\[]*\n\s+2\. .*\[background #FFA9CEEB\]", s); // a seen one is no longer highlighted
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void New_arrivals_tab_lists_filters_and_opens()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            // The second tab lists the four new arrivals P101, P103, P105 and P107.
            var s = rig.Do("tab 2");
            Assert.Contains("page: NewArrv \"New Arrivals\"", s);
            Assert.Contains("lstCatg: list (4 rows)", s);
            foreach (var code in new[] { "P101", "P103", "P105", "P107" })
                Assert.Contains($"\"Code: {code}\"", s);
            Assert.Contains("page: PDetail \"Round Container Set of 3\"", rig.Do("row 3"));
            s = rig.Do("tap back.png");
            // Only the opened card is marked seen: row 1 keeps its highlight, row 3 loses it.
            Assert.Matches(@"1\. .*""Code: P101"".* \[background #FFA9CEEB\]\s+2\. .*\[background #FFA9CEEB\]\s+3\. .*""Code: P105""[^\[]*\n", s);
            // "steel" narrows the four to P103, which still opens its detail page.
            s = rig.Do("type Search steel");
            Assert.Contains("lstCatg: list (1 rows)", s);
            Assert.Contains("\"Steel Pressure Cooker 3 L\"", s);
            Assert.Contains("page: PDetail \"Steel Pressure Cooker 3 L\"", rig.Do("row 1"));
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Product_detail_swipes_shows_details_picture_and_youtube()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            // P101 opens with cview paging between the two aluminium cookers and the slider
            // between P101's four pictures.
            var s = rig.Do("row 1", "row 1", "row 1", "row 1");
            Assert.Contains("page: PDetail \"Aluminium Pressure Cooker 3 L\"", s);
            Assert.Contains("cview: cards 1/2", s);
            Assert.Contains("slider: cards 1/4", s);

            s = rig.Do("swipe 2 cview");
            Assert.Contains("bar: title1: \"Aluminium Pressure Cooker 5 L\"", s);
            Assert.Contains("\"CODE \" | \"P102\"", s);
            Assert.Contains("prd/P102.jpg", s);

            // Swiping back to card 1 first makes the details popup show P101's fields and not
            // P102's.
            s = rig.Do("swipe 1 cview", "tap More Details");
            Assert.Contains("pprd_code: \"P101\"", s);
            Assert.Contains("pmoq: \"6\"", s);
            Assert.Contains("pprd_desc: \"Outer lid, induction base, 5 year warranty.\"", s);
            Assert.Contains("opened launcher: https://www.youtube.com/watch?v=aBcD123xYz0", rig.Do("tap pyoutube"));
            // Close hides the popup, so its fields leave the screen text.
            Assert.DoesNotContain("pprd_code:", rig.Do("tap Close"));

            // The second slide is P101_1.jpg, which opens full size under the catalogue's image
            // address.
            s = rig.Do("swipe 2 slider", "tap P101_1.jpg");
            Assert.Contains("page: ProductImg \"Aluminium Pressure Cooker 3 L\"", s);
            Assert.Contains("img: [Image http://shop.example/adhoc/images/prd/P101_1.jpg]", s);
            Assert.Empty(rig.Crashes);
        }
    }
}
