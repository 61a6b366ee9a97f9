/*
 * End-to-end checks of each app job. Every test builds a Phone, which starts the API in-process on
 * a free loopback port with state loaded fresh from data.json, points the app at it through
 * environment variables and launches MainActivity. Steps are text commands passed to Phone.Do
 * (type, tap, select, pick, menu, ok, no). Each test then asserts on the page type name, the
 * pending alert text, the rendered screen, or the Factory object the API changes, which
 * Phone.Server exposes. The optional seed action edits that Factory before the app launches, so
 * the app sees the edit from its first request. Tests run one at a time because they share
 * process-wide environment variables and static App fields.
 */
using System.Linq;
using Xunit;

namespace ZenleRio.Tests
{
    /// <summary>One test a job, from where it starts to its result, through MainActivity on the stand-ins.</summary>
    public class JobTests
    {
        [Fact]
        public void VersionCheckAtStart()
        {
            // The seed raises the server version and sets ForceUpdate to "Y", and
            // versioncheck/checkversion returns both in its Table; the app must answer with the
            // update alert, and "ok" opens the store listing.
            using var phone = new Phone(seed: s => { s.Version = 2.0; s.ForceUpdate = "Y"; });
            Assert.Equal("ALERT Alert: Please Update the Latest version of App [Ok]", phone.Alert);
            var screen = phone.Do("ok");
            Assert.Contains("opened https://play.google.com/store/apps/details?id=com.ZenleRio.ZenleRio", screen);
            // The second case keeps the seed unchanged and lowers the app version instead.
            // VersionTracking.CurrentVersion reads this variable and falls back to "1.0" when it
            // is null, so the finally block has to clear it or every later Phone would launch with
            // the lowered version.
            System.Environment.SetEnvironmentVariable("ZENLERIO_APP_VERSION", "0.9.1");
            try
            {
                // The first phone is still undisposed here; this one gets its own port, and its
                // constructor repoints ZENLERIO_SERVER at it.
                using var older = new Phone();
                Assert.Equal("ALERT Alert: Please Update the Latest version of App [Ok]", older.Alert);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("ZENLERIO_APP_VERSION", null);
            }
        }

        [Fact]
        public void PhoneCheckAtStart()
        {
            // The registered device id gets a mobile back from Register/VerifyDevice and lands on
            // the PIN page; an unknown id gets "Unregister" and the registration page.
            using (var phone = new Phone())
                Assert.Equal("PinPage", phone.Page);
            using (var phone = new Phone("new-phone"))
                Assert.Equal("RegisterPageNew", phone.Page);
            // offline sets ZENLERIO_OFFLINE to "1", so CrossConnectivity reports no connection and
            // the app stays on StartPage with the connection alert.
            using (var phone = new Phone(offline: true))
            {
                Assert.Equal("StartPage", phone.Page);
                Assert.Equal("ALERT Connection Error: Please check your Internet Connection [Ok]", phone.Alert);
            }
        }

        [Fact]
        public void RegisterThisPhone()
        {
            using var phone = new Phone("new-phone");
            phone.Do("type Mobile 9876500002");
            phone.Do("tap BtnSendotp");
            // Both PIN fields are filled before the OTP because typing the last OTP digit is what
            // submits; RuleTests re-submits by typing Opt5 alone.
            phone.Do("type EnterPin 4321");
            phone.Do("type ReEnterPin 4321");
            // Phone.Otp reads the code SendOtp stored in Server.Otps for this mobile and types its
            // five digits into Opt1 to Opt5.
            phone.Otp("9876500002");
            Assert.Equal("ALERT Information: Registered successfully [OK]", phone.Alert);
            phone.Do("ok");
            Assert.Equal("PinPage", phone.Page);
            // In Api only Register/PostOTP sets a Pin, so a stored "4321" shows the app took that
            // route; Attach created this record holding just the one mobile.
            var registered = phone.Server.Phone("new-phone");
            Assert.Equal(new[] { "9876500002" }, registered.Mobiles);
            Assert.Equal("4321", registered.Pin);
        }

        [Fact]
        public void NewClientEnquiry()
        {
            using var phone = new Phone("new-phone");
            // The enquiry form is reachable from the registration page, so an unregistered device
            // id is enough.
            phone.Do("tap New");
            Assert.Equal("NewClientRegistrationForm", phone.Page);
            phone.Do("type EnterName Kiran Shah");
            phone.Do("type Phone 9825012345");
            phone.Do("type Remark Jaggery unit");
            phone.Do("tap Submit");
            Assert.Equal("ALERT Information: Record Submited [OK]", phone.Alert);
            // Sup/PostSup is the only route that adds to Enquiries; Assert.Single also fails if
            // one submit stored two records.
            var enquiry = Assert.Single(phone.Server.Enquiries);
            Assert.Equal(("Kiran Shah", "9825012345", "Jaggery unit"), (enquiry.Name, enquiry.Phoneno, enquiry.Remark));
        }

        [Fact]
        public void PinLogin()
        {
            using var phone = new Phone();
            // Phone.Pin types one digit into each of Opt1 to Opt4, and Register/VerifyPin compares
            // them with the Pin stored for this device.
            phone.Pin("1234");
            Assert.Equal("MemberPage", phone.Page);
            // Rows come from Mem/GetMember, that is the members whose mobiles are on this phone
            // (Factory.MembersOn), shown as number, name and village.
            Assert.Contains("1. 1001 | Ramesh Patel | Sayan", phone.Show());
        }

        [Fact]
        public void ResetPin()
        {
            using var phone = new Phone();
            phone.Do("tap ForgotPin");
            Assert.Equal("ResetPINPage", phone.Page);
            phone.Do("type EnterMobile 9876500001");
            phone.Do("tap BtnSendotp");
            phone.Do("type EnterPin 5555");
            phone.Do("type ReEnterPin 5555");
            phone.Otp("9876500001");
            Assert.Equal("ALERT Information: Your PIN has been changed [OK]", phone.Alert);
            phone.Do("ok");
            Assert.Equal("PinPage", phone.Page);
            // The new PIN is read back from the server record of Phone.Registered, the device the
            // reset ran on.
            Assert.Equal("5555", phone.Server.Phone(Phone.Registered).Pin);
        }

        [Fact]
        public void MainMenu()
        {
            // Mem language comes from dmem/GetLanguage, which looks up the member owning the
            // phone's first mobile, so the test expects Members[0] to be that member for the menu
            // to come up in GU.
            using var phone = Phone.LoggedIn(s => s.Members[0].Language = "GU");
            var menu = phone.Do("menu");
            Assert.Equal("MenuPage", phone.Page);
            Assert.Contains("1. મુખ્ય પાનું", menu);
            Assert.Contains("2. જમા રકમ", menu);
            // Select is lazy: the taps happen only when Assert.Equal enumerates opened, in this
            // row order, each page name read right after its tap; row 1 goes last and returns to
            // the member page.
            var opened = new[] { 2, 3, 4, 5, 6, 1 }.Select(row => { phone.Menu(row); return phone.Page; });
            Assert.Equal(new[] { "JamaMateFrcd", "HomePage", "CheckWeightpage", "SettingsPage", "AboutPage", "MemberPage" }, opened);
        }

        [Fact]
        public void MemberHome()
        {
            using var phone = Phone.LoggedIn();
            // back on the member page asks before closing; "no" must clear the alert and leave the
            // app running.
            phone.Do("back");
            Assert.Equal("ALERT Alert: Do you want to close the app? [Yes/No]", phone.Alert);
            phone.Do("no");
            Assert.Null(phone.Alert);
            // App.countSeconds is static; the test lowers it so the session time-out alert is
            // expected within WaitForAlert's five seconds, which checks Alert every 100 ms up to
            // 50 times.
            App.countSeconds = 2;
            Assert.Equal("ALERT : Session Time-Out...! [Ok]", phone.WaitForAlert(5));
        }

        [Fact]
        public void BlockWeights()
        {
            using var phone = Phone.LoggedIn();
            // The WeightCheck button of member row 1 opens BlockWetPage, expected to show each of
            // that member's blocks and their total.
            var screen = phone.Do("tap MainMemView 1 WeightCheck");
            Assert.Equal("BlockWetPage", phone.Page);
            Assert.Contains("Survey 45", screen);
            Assert.Contains("Survey 46", screen);
            Assert.Contains("Total Weight\n  39.275", screen);
        }

        [Fact]
        public void WeightSlips()
        {
            using var phone = Phone.LoggedIn();
            phone.Do("tap MainMemView 1 WeightCheck");
            // Row 1 of the block list opens its slips. Mem/GetWeightbyBlock orders them by DaysAgo
            // descending, so the first row is the oldest slip, dated today minus six days in
            // dd/MM/yyyy.
            var screen = phone.Do("select list 1");
            Assert.Equal("WeightListPage", phone.Page);
            Assert.Contains("Block No 12/1", screen);
            Assert.Contains("1. 5001 | A | " + System.DateTime.Today.AddDays(-6).ToString("dd/MM/yyyy") + " | 10.250 | Sari", screen);
            // The slip count and total follow the list; GetWeightbyBlock also carries 30.875 as
            // the last row's running Ctotal, rounded to three places at each step.
            Assert.Contains("3\n  Total Weight\n  30.875", screen);
            // After a refresh the page's WeightListViewModel must hold the same total and count;
            // Nos01 is a double, hence 3.0.
            phone.Do("refresh _WeightlistView");
            var totals = (Views.WeightListViewModel)phone.Screen.Page.BindingContext;
            Assert.Equal((30.875, 3.0), (totals.Weight01, totals.Nos01));
        }

        [Fact]
        public void NewPlantings()
        {
            using var phone = Phone.LoggedIn();
            // NewRopan on member row 1 lists that member's plantings from Mem/GetNewRopan; the
            // expected row joins block, survey, area, planting type, variety, date and village.
            var screen = phone.Do("tap MainMemView 1 NewRopan");
            Assert.Equal("NewRopanPage", phone.Page);
            Assert.Contains("1. Block No  | Survey 50 | Block | 50 | Area: 0.8 | Planting: Adsali | Variety: Co 0238 | Planting Date | 01/09/2026 | Village: Sayan", screen);
        }

        [Fact]
        public void Deposit()
        {
            using var phone = Phone.LoggedIn();
            // Menu row 2 is JamaMateFrcd; FrcdView row 1 opens the rate-and-amount form for member
            // 1001.
            phone.Menu(2);
            phone.Do("tap FrcdView 1 WeightCheck");
            Assert.Equal("JamaAmtRatePage", phone.Page);
            // Only the amount is typed, and the server record ends with Rate 0, so the empty rate
            // reaches DMem/SetAnamat as 0.
            phone.Do("type RateView 1 Amount 5000");
            phone.Do("tap RateView 1 Submit");
            Assert.Equal("ALERT Infromation!: Register Sucessfuly [OK]", phone.Alert);
            // SetAnamat creates a Deposit when none exists for the member number and otherwise
            // updates that one. The reference kept here is checked again after the second submit,
            // so a second record would leave it at 5000 and fail.
            var deposit = phone.Server.Deposits.Single(d => d.Frcd == 1001);
            Assert.Equal((0, 5000), (deposit.Rate, deposit.Amount));
            phone.Do("ok");
            phone.Do("type RateView 1 Amount 6000");
            phone.Do("tap RateView 1 Submit");
            Assert.Equal(6000, deposit.Amount);
        }

        [Fact]
        public void AddAnotherMember()
        {
            using var phone = Phone.LoggedIn();
            // Menu row 4 (CheckWeightpage) adds a further mobile to this phone; no PIN is typed
            // there, and the OTP alone submits.
            phone.Menu(4);
            phone.Do("type Mobile 9876500003");
            phone.Do("tap BtnSendotp");
            phone.Otp("9876500003");
            Assert.Equal("ALERT Information: Registered successfully [OK]", phone.Alert);
            var screen = phone.Do("ok");
            Assert.Equal("MemberPage", phone.Page);
            Assert.Contains("2. 1003 | Mahesh Chaudhari | Kim", screen);
            // Attach appends, so the phone's own mobile stays first and the added one follows.
            Assert.Equal(new[] { "9876500001", "9876500003" }, phone.Server.Phone(Phone.Registered).Mobiles);
        }

        [Fact]
        public void Language()
        {
            using var phone = Phone.LoggedIn();
            // Row 5 is the settings page, and picking GU there changes the notice board on row 3.
            // Phone resets App.CurrentLanguage to EN on construction, so the change does not
            // outlive this test.
            phone.Menu(5);
            phone.Do("pick Language GU");
            phone.Menu(3);
            Assert.StartsWith("== HomePage: નોટિસ બોર્ડ", phone.Show());
        }

        [Fact]
        public void About()
        {
            using var phone = Phone.LoggedIn();
            phone.Menu(6);
            // The link opens in the browser, which the screen reports as an opened line.
            var screen = phone.Do("tap www.ZenleRio.example");
            Assert.Contains("opened https://zenlerio.example/", screen);
        }

        [Fact]
        public void Exit()
        {
            using var phone = Phone.LoggedIn();
            // Row 7 shows ExitPage with the close prompt; "no" must go back to the member page
            // while the application's MainPage stays a MainPageTorlerix.
            phone.Menu(7);
            Assert.Equal("ExitPage", phone.Page);
            Assert.Equal("ALERT Alert: Do you want to close the app? [Yes/No]", phone.Alert);
            phone.Do("no");
            Assert.Equal("MemberPage", phone.Page);
            Assert.IsType<Views.MainPageTorlerix>(phone.Screen.Application.MainPage);
        }

        [Fact]
        public void NoticeBoard()
        {
            using var phone = Phone.LoggedIn();
            phone.Menu(3);
            Assert.Equal("HomePage", phone.Page);
            // With the default EN the HomePage text starts with the notice-board heading; Language
            // checks the same page in GU.
            Assert.StartsWith("== HomePage: Notice Board", phone.Show());
        }
    }
}
