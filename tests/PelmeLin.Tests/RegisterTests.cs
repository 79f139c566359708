/*
 * Checks where the app starts and how a device registers: a new device gets the Register form, a
 * confirmed one the tabbed Category page, and a phone started offline a NetConnection page with
 * Retry. OTPs come from Rig.Otp, which reads what the server prints. One test shortens the OTP
 * lifetime and turns off approval on OTP through the Rig's catalogue tweak to reach the expired
 * and awaiting-approval paths.
 */
using System;
using System.Threading;
using Xunit;

namespace PelmeLin.Tests
{
    /// <summary>Starting the app and registering the device.</summary>
    public class RegisterTests
    {
        [Fact]
        public void Start_shows_registration_tabs_or_no_connection()
        {
            using var rig = new Rig();

            var s = rig.Start("new1");
            Assert.Contains("page: Register", s);
            Assert.Contains("mobno: Entry \"\" (Enter Mobile No.)", s);
            Assert.Contains("btnskip: [Button Skip]", s);

            // Approved returns its id, so this confirms known1 on the server and then starts it.
            s = rig.Start(rig.Approved("known1"));
            Assert.Contains("page: Category \"Ravi Kumar\" | tabs: [Home], New Arrivals, Search, Accounts, More", s);

            // known1 stays registered on the server, so once online, Retry lands straight on the
            // Category page.
            s = rig.Start("known1", connected: false);
            Assert.Contains("page: NetConnection \"No Internet Connection\"", s);
            Assert.Contains("[Button Retry]", s);
            s = rig.Do("online", "tap Retry");
            Assert.Contains("page: Category \"Ravi Kumar\"", s);
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Register_checks_form_confirms_otp_and_gets_approved_or_skips_or_deletes()
        {
            using var rig = new Rig();
            rig.Start("reg1");
            // The form checks the mobile number before the username.
            Assert.Contains("alert: MAD | Please enter Mobile No.", rig.Do("tap Register"));
            rig.Do("answer Ok", "type mobno 9876543210");
            Assert.Contains("alert: MAD | Please enter Username", rig.Do("tap Register"));
            rig.Do("answer Ok", "type username Ravi Kumar");

            var s = rig.Do("tap Register");
            Assert.Contains("page: Register \"OTP\"", s);
            // The number is masked to its first and last two digits: 9876543210 shows as
            // 98xxxxxx10.
            Assert.Contains("otphead: \"Enter OTP sent to 98xxxxxx10\"", s);
            Assert.Contains("resend: [Button Resend OTP(00:5", rig.Until("Resend OTP(00:5")); // the countdown runs
            Assert.Contains("alert: MAD | Invalid OTP.", rig.Do("type otp 000000", "tap Ok"));
            // With default settings a correct OTP also approves the device.
            s = rig.Do("answer Ok", $"type otp {rig.Otp("reg1")}", "tap Ok");
            Assert.Contains("lblmsg: \"Your mobile number is verified and your registration is approved. Tap Check for Approval.\"", s);
            s = rig.Do("tap Check for Approval");
            Assert.Contains("page: Category \"Ravi Kumar\" | tabs: [Home]", s);

            // Re Register on the OTP screen deletes the registration: the form again, the server forgets the device.
            rig.Start("reg2");
            rig.Do("type mobno 9876543210", "type username Asha Rao", "tap Register");
            s = rig.Do("tap Re Register");
            Assert.Contains("title1: \"Register - Step1\"", s);
            Assert.Contains("mobno: Entry", s);
            Assert.Contains("\"result\":250", rig.Get("ChkUid.aspx?unid=reg2"));

            // Skip registers as the guest.
            rig.Start("reg3");
            s = rig.Do("tap Skip");
            Assert.Contains("lblmsg: \"Welcome Guest User. Your registration is approved.", s);
            s = rig.Do("tap Check for Approval");
            Assert.Contains("page: Category \"Guest User\" | tabs: [Home]", s);
            Assert.Empty(rig.Crashes);
        }

        [Fact]
        public void Registration_answers_expired_otp_resend_awaiting_approval_and_pending_otp()
        {
            // otpSeconds 2 lets the OTP expire within the test, and approveOnOtp false leaves a
            // confirmed device waiting for approval.
            using var rig = new Rig(c => { c["settings"]["otpSeconds"] = 2; c["settings"]["approveOnOtp"] = false; });
            rig.Start("late");
            rig.Do("type mobno 9876543210", "type username Ravi Kumar", "tap Register");
            // 2.5 seconds is past the 2-second lifetime set above.
            Thread.Sleep(2500);
            var s = rig.Do($"type otp {rig.Otp("late")}", "tap Ok");
            Assert.Contains("alert: MAD | OTP Expired.Please click on Resend for New OTP.", s);
            rig.Do("answer Ok");
            // Ending the text with NewLine matches only the bare label, so it fails while the
            // countdown or a trailing "disabled" still shows.
            rig.Until("resend: [Button Resend OTP]" + Environment.NewLine); // enabled once the countdown ends
            // Otp takes the latest code printed for the device, so after a resend it picks the new
            // one.
            Assert.Contains("alert: MAD | OTP Sent.", rig.Do("tap resend"));
            s = rig.Do("answer Ok", $"type otp {rig.Otp("late")}", "tap Ok");
            Assert.Contains("lblmsg: \"Your mobile number is verified. Your registration is awaiting approval.\"", s);
            s = rig.Do("tap Check for Approval");
            Assert.Contains("lblmsg: \"Your registration is awaiting approval.\\nPlease check again later.\"", s);
            Assert.DoesNotContain("tabs:", s);

            // A device awaiting approval starts on the message; one with an OTP pending on the OTP screen.
            s = rig.Start("late");
            Assert.Contains("lblmsg: \"Your registration is awaiting approval.\\nPlease check again later.\"", s);
            Assert.Contains("chkappr: [Button Check for Approval]", s);
            // Registering through the server without confirming leaves an OTP pending for pend;
            // 9123456780 is masked to 91xxxxxx80.
            rig.Get("Register.aspx?unid=pend&mobno=9123456780&username=Asha");
            s = rig.Start("pend");
            Assert.Contains("page: Register \"OTP\"", s);
            Assert.Contains("otphead: \"Enter OTP sent to 91xxxxxx80\"", s);

            // With the server out of reach, checking or resending the OTP and registering say so.
            rig.Reachable(false);
            Assert.Contains("alert: MAD | Please try again later", rig.Do("type otp 123456", "tap Ok"));
            // Dismissing the failure alert leaves the OTP Ok button enabled.
            Assert.DoesNotContain("[Button Ok] disabled", rig.Do("answer Ok"));
            rig.Until("resend: [Button Resend OTP]" + Environment.NewLine);
            Assert.Contains("alert: MAD | Please try again later", rig.Do("tap resend"));
            // The server is reachable while the phone starts, so its first screen loads, and is
            // cut off only before Register.
            rig.Reachable(true);
            rig.Start("down");
            rig.Reachable(false);
            Assert.Contains("alert: MAD | Please try again later", rig.Do("type mobno 9876543210", "type username Asha", "tap Register"));
            Assert.Empty(rig.Crashes);
        }
    }
}
