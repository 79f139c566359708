/*
 * Exercises the Search tab (tab 3) and the Accounts tab (tab 4) on an approved phone1. It reads
 * results from the screen dump by list row counts and quoted cells. With the server cut off by
 * Reachable(false), each request must end in a "Please try again later" alert rather than a crash.
 */
using Xunit;

namespace PelmeLin.Tests
{
    /// <summary>The Search and Accounts tabs.</summary>
    public class SearchAndAccountsTests
    {
        [Fact]
        public void Search_refuses_empty_text_tells_no_results_and_opens_a_result()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            rig.Do("tab 3");
            // Empty text is refused with an alert; zzzz matches nothing and shows a message in
            // place of a list.
            Assert.Contains("alert: MAD | Please enter Search Text.", rig.Do("tap Search"));
            rig.Do("answer Ok", "type searchText zzzz");
            Assert.Contains("\"No Items present for this criteria\"", rig.Do("tap Search"));

            rig.Do("type searchText cooker");
            var s = rig.Do("tap Search");
            Assert.DoesNotContain("No Items present", s);
            Assert.Contains("-- \"Products\" --", s);
            // "cooker" gives three products, and row 2 opens that result's detail page.
            Assert.Contains("lstProduct: list (3 rows)", s);
            Assert.Contains("\"Sub Category : Pressure Cookers\"", s);
            Assert.Contains("page: PDetail \"Aluminium Pressure Cooker 5 L\"", rig.Do("row 2"));

            rig.Do("tap back.png");
            rig.Reachable(false); // a failed search shows no earlier results
            s = rig.Do("type searchText steel", "tap Search");
            Assert.Contains("alert: MAD | Please try again later", s);
            Assert.DoesNotContain("\"Products\"", s);
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Accounts_lists_filters_and_shows_a_reseller_to_call_and_browse()
        {
            using var rig = new Rig();
            rig.Start(rig.Approved());
            var s = rig.Do("tab 4");
            Assert.Contains("lstparty: list (3 rows)", s);
            Assert.Contains("\"Kitchen Corner\" | \"Nashik\"", s);
            // Typing into Search filters the three parties down to one.
            s = rig.Do("type Search pune");
            Assert.Contains("lstparty: list (1 rows)", s);
            Assert.Contains("\"Shree Home Needs\"", s);

            s = rig.Do("row 1");
            Assert.Contains("page: AccountDetail", s);
            Assert.Contains("compname: \"Shree Home Needs\"", s);
            Assert.Contains("contpers: \"Ramesh Patil\"", s);
            // Call Now offers each of the party's numbers plus Cancel; Cancel dials nothing, while
            // picking a number dials it.
            Assert.Contains("sheet: Call | buttons: 9822011223, 9822011224, Cancel", rig.Do("tap Call Now"));
            Assert.DoesNotContain("opened dialer", rig.Do("answer Cancel"));
            rig.Do("tap Call Now");
            Assert.Contains("opened dialer: 9822011224", rig.Do("answer 9822011224"));
            Assert.Contains("opened browser: https://www.shreehome.example", rig.Do("tap web"));

            rig.Do("tap back.png");
            rig.Reachable(false);
            // With the server cut off, opening a party ends in an alert rather than its detail
            // page.
            Assert.Contains("alert: MAD | Please try again later", rig.Do("row 1"));
            Assert.Empty(rig.Crashes);
        }
    }
}
