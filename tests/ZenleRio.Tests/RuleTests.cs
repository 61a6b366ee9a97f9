/*
 * Checks the refusals and failure paths the jobs rest on: translation lookups, the number and PIN
 * checks on the registration, PIN reset and add-member pages, wrong OTPs and PINs, an unreachable
 * server and the deposit rules. Most tests drive a Phone into a failing step, then assert both the
 * alert text and that the Factory behind Phone.Server kept its old state, such as no new Phone
 * record, the old PIN or no OTP sent. Several steps re-submit by typing Opt5 alone, relying on the
 * other OTP boxes still being filled and the last digit triggering the submit.
 */
using System.Linq;
using Xunit;
using ZenleRio.Models;

namespace ZenleRio.Tests
{
    /// <summary>The checks and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void TextsFollowTheAppLanguage()
        {
            // ProvideValue gets null for the service provider, so this exercises the key lookup
            // alone.
            string Translate(string key) => (string)new TranslateExtension { Text = key }.ProvideValue(null);
            App.CurrentLanguage = "EN";
            Assert.Equal("Invalid PIN", FunctionLib.Getfromresx("InValidPin"));
            Assert.Equal("Total Weight", Translate("TotalWeight"));
            App.CurrentLanguage = "GU";
            Assert.Equal("અમાન્ય પિન", FunctionLib.Getfromresx("InValidPin"));
            Assert.Equal("કુલ વજન", Translate("TotalWeight"));
            // An unknown key comes back as itself through TranslateExtension but as null from
            // FunctionLib.Getfromresx.
            Assert.Equal("NoSuchKey", Translate("NoSuchKey"));
            Assert.Null(FunctionLib.Getfromresx("NoSuchKey"));
            // Set back to EN; every Phone also does this on construction.
            App.CurrentLanguage = "EN";
        }

        [Fact]
        public void RegisterPageNewChecksMobileAndPin()
        {
            using var phone = new Phone("new-phone");
            // A five-digit mobile leaves the send-OTP button disabled, as the rendered button line
            // shows.
            Assert.Contains("button BtnSendotp [OTP મેળવો] disabled", phone.Do("type Mobile 98765"));
            phone.Do("type Mobile 9000000000");
            phone.Do("tap BtnSendotp");
            // The server has no member with this mobile, so the app refuses before any OTP.
            Assert.Equal("ALERT Information: This number is not registered with the factory [OK]", phone.Alert);
            phone.Do("ok");

            phone.Do("type Mobile 9876500001");
            phone.Do("tap BtnSendotp");
            // This mobile is already on the registered device, so the app offers to move it, and
            // "yes" must send an OTP for it.
            Assert.Equal("ALERT Alert: This number is registered on another phone. Move it to this phone? [Yes/No]", phone.Alert);
            phone.Do("yes");
            Assert.True(phone.Server.Otps.ContainsKey("9876500001"));

            // Right OTP but both PIN fields empty: the PIN check refuses.
            phone.Otp("9876500001");
            Assert.Equal("ALERT Information: Invalid PIN [OK]", phone.Alert);
            phone.Do("ok");
            // A two-digit PIN is refused as invalid too.
            phone.Do("type EnterPin 12");
            phone.Do("type ReEnterPin 12");
            phone.Do("type Opt5 x");
            Assert.Equal("ALERT Information: Invalid PIN [OK]", phone.Alert);
            phone.Do("ok");
            // Two four-digit PINs that differ give the mismatch alert instead.
            phone.Do("type EnterPin 1111");
            phone.Do("type ReEnterPin 2222");
            phone.Do("type Opt5 y");
            Assert.Equal("ALERT Information: The two PINs are not the same [OK]", phone.Alert);
            phone.Do("ok");
            // None of the refused submits reached Attach, so the server still has no record for
            // new-phone.
            Assert.Null(phone.Server.Phone("new-phone"));
        }

        [Fact]
        public void WrongOtpIsRefused()
        {
            using (var phone = new Phone("new-phone"))
            {
                phone.Do("type Mobile 9876500002");
                phone.Do("tap BtnSendotp");
                phone.Do("type EnterPin 4321");
                phone.Do("type ReEnterPin 4321");
                // right: false changes only the fifth digit (9 wraps to 0, any other digit goes up
                // one), so TakeOtp sees a code that differs from the one sent and returns false.
                phone.Otp("9876500002", right: false);
                Assert.Equal("ALERT Information!: Invalid OTP [OK]", phone.Alert);
                Assert.Null(phone.Server.Phone("new-phone"));
                ResendsOtp(phone, "9876500002");
            }
            using (var phone = new Phone())
            {
                phone.Do("tap ForgotPin");
                phone.Do("type EnterMobile 9876500001");
                phone.Do("tap BtnSendotp");
                phone.Do("type EnterPin 5555");
                phone.Do("type ReEnterPin 5555");
                phone.Otp("9876500001", right: false);
                Assert.Equal("ALERT Information!: Invalid OTP [OK]", phone.Alert);
                // The PIN stays at the value the reset would have replaced.
                Assert.Equal("1234", phone.Server.Phone(Phone.Registered).Pin);
                ResendsOtp(phone, "9876500001");
            }
            using (var phone = Phone.LoggedIn())
            {
                phone.Menu(4);
                phone.Do("type Mobile 9876500003");
                phone.Do("tap BtnSendotp");
                phone.Otp("9876500003", right: false);
                Assert.Equal("ALERT Information!: Invalid OTP [OK]", phone.Alert);
                // The phone still holds only its own mobile.
                Assert.Equal(new[] { "9876500001" }, phone.Server.Phone(Phone.Registered).Mobiles);
                ResendsOtp(phone, "9876500003");
            }
        }

        /// <summary>
        /// After a refusal the send button must still work. Otps is cleared first because TakeOtp
        /// leaves the entry in place on a mismatch; without the Clear the check would pass even if
        /// no new OTP was sent.
        /// </summary>
        static void ResendsOtp(Phone phone, string mobile)
        {
            phone.Do("ok");
            phone.Server.Otps.Clear();
            phone.Do("tap BtnSendotp");
            Assert.True(phone.Server.Otps.ContainsKey(mobile));
        }

        [Fact]
        public void WrongPinVibratesAndIsRefused()
        {
            using var phone = new Phone();
            // 9999 differs from the stored PIN, so VerifyPin gives "Invalid"; Vibration.Vibrate
            // writes a "phone vibrated" line, which the test expects in Screen.Output.
            phone.Pin("9999");
            Assert.Equal("ALERT Information: Invalid PIN [OK]", phone.Alert);
            Assert.Contains("phone vibrated", phone.Screen.Output);
            Assert.Equal("PinPage", phone.Page);
        }

        [Fact]
        public void ResetPinChecksNumberAndPins()
        {
            using var phone = new Phone();
            phone.Do("tap ForgotPin");
            phone.Do("type EnterMobile 9000000000");
            phone.Do("tap BtnSendotp");
            Assert.Equal("ALERT Information: This number is not registered with the factory [OK]", phone.Alert);
            phone.Do("ok");
            // A member mobile that sits on another device gets a different refusal from a
            // non-member number.
            phone.Do("type EnterMobile 9876500002");
            phone.Do("tap BtnSendotp");
            Assert.Equal("ALERT Information: This number is not registered on this phone [OK]", phone.Alert);
            phone.Do("ok");
            phone.Do("type EnterMobile 9876500001");
            phone.Do("tap BtnSendotp");
            phone.Do("type EnterPin 5555");
            // Differing PINs are refused only once the OTP is entered, since its last digit
            // submits.
            phone.Do("type ReEnterPin 5556");
            phone.Otp("9876500001");
            Assert.Equal("ALERT Information: The two PINs are not the same [OK]", phone.Alert);
            phone.Do("ok");
            phone.Do("type EnterPin 5555");
            phone.Do("type ReEnterPin 5555");
            // Pointing ZENLERIO_SERVER at port 1 makes the next request fail to connect, and the
            // app shows the WebException text. Each Phone sets this variable on construction, so
            // later tests get their own server address.
            System.Environment.SetEnvironmentVariable("ZENLERIO_SERVER", "http://127.0.0.1:1");
            phone.Do("type Opt5 x");
            Assert.StartsWith("ALERT Information!: System.Net.WebException", phone.Alert);
            phone.Do("ok");
            // The failed reset leaves the application's main page at PinPage rather than on the
            // reset form.
            Assert.IsType<Views.PinPage>(phone.Screen.Application.MainPage);
        }

        [Fact]
        public void AddMemberRefusesOwnNumberAndNonMembers()
        {
            using var phone = Phone.LoggedIn();
            phone.Menu(4);
            phone.Do("type Mobile 9876500001");
            phone.Do("tap BtnSendotp");
            Assert.Equal("ALERT Information: This is your own mobile number [OK]", phone.Alert);
            phone.Do("ok");
            phone.Do("type Mobile 9000000000");
            phone.Do("tap BtnSendotp");
            Assert.Equal("ALERT Information: This number is not registered with the factory [OK]", phone.Alert);
            // Neither refusal sent an OTP, so the own-number check also happens before any
            // SendOtp.
            Assert.Empty(phone.Server.Otps);
            phone.Do("ok");
            phone.Do("type Mobile 9876500003");
            phone.Do("tap BtnSendotp");
            // A member number that is on no phone does get an OTP.
            Assert.True(phone.Server.Otps.ContainsKey("9876500003"));
        }

        [Fact]
        public void DepositNeedsOneOfRateAndAmountAndRateUpTo100()
        {
            using var phone = Phone.LoggedIn();
            phone.Menu(2);
            phone.Do("tap FrcdView 1 WeightCheck");
            // Rate and amount are exclusive, so typing both is refused.
            phone.Do("type RateView 1 Rate 10");
            phone.Do("type RateView 1 Amount 500");
            phone.Do("tap RateView 1 Submit");
            Assert.Equal("ALERT Information: Enter either the rate or the amount, not both [Ok]", phone.Alert);
            phone.Do("ok");
            // Amount 0 counts as not entered, so only the rate rule applies, and 150 is over the
            // 100 % cap.
            phone.Do("type RateView 1 Rate 150");
            phone.Do("type RateView 1 Amount 0");
            phone.Do("tap RateView 1 Submit");
            Assert.Equal("ALERT Information: The rate cannot be more than 100 % [Ok]", phone.Alert);
            // Neither refused submit wrote a Deposit for member 1001.
            Assert.DoesNotContain(phone.Server.Deposits, d => d.Frcd == 1001);
        }

        [Fact]
        public void DepositWindowClosed()
        {
            // With AnamatOpen false, DMem/GetAnamatOpCl answers "This Option Not Open Now";
            // opening the deposit page shows that text, and "ok" returns to the member page.
            using var phone = Phone.LoggedIn(s => s.AnamatOpen = false);
            phone.Menu(2);
            Assert.Equal("ALERT Information!: This Option Not Open Now [OK]", phone.Alert);
            phone.Do("ok");
            Assert.Equal("MemberPage", phone.Page);
        }
    }
}
