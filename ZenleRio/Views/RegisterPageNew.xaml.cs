/*
 * Drives a phone-number registration screen: the user types a ten-digit mobile number, the page
 * asks a web API whether it is registered, requests a one-time code, then posts the five-character
 * code with a four-digit PIN and device details to finish registration. Controls start hidden or
 * disabled and are revealed step by step as each server reply arrives. An accepted number is kept
 * in App.Mobilexx, and the successful paths replace Application.Current.MainPage with
 * MainPageTorlerix or PinPage. The OPtxx field carries the code from top5 to VerifyOTP, and IsBusy
 * stops the lookup in SendOTP from running twice at once.
 */
using ZenleRio.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class RegisterPageNew : ContentPage
    {
        /// <summary>
        /// Code built by top5 from the boxes Opt1 to Opt5 and read by VerifyOTP; it stays null
        /// until top5 first runs.
        /// </summary>
        String OPtxx;

        private string myStringProperty;

        /// <summary>
        /// The setter raises PropertyChanged with the property name, so any view bound to it
        /// refreshes.
        /// </summary>
        public string MyStringProperty
        {
            get { return myStringProperty; }
            set { myStringProperty = value; OnPropertyChanged("MyStringProperty"); }
        }
        public RegisterPageNew()
        {
            // InitializeComponent creates the named XAML controls, so it must run before any of
            // them is touched below.
            InitializeComponent();
            // Code boxes stay hidden until the server has sent a code, or until the fixed number
            // in SendOTP is entered.
            this.Opt1.IsVisible = false;
            this.Opt2.IsVisible = false;
            this.Opt3.IsVisible = false;
            this.Opt4.IsVisible = false;
            this.Opt5.IsVisible = false;
            this.BtnVerifyOTP.IsVisible = false;

            this.EnterPin.IsVisible = false;
            this.ReEnterPin.IsVisible = false;
            this.LblPin.IsVisible = false;
            this.LblRePin.IsVisible = false;
            this.LblOtp.IsVisible = false;
            // Both buttons start disabled; ValidMobileLength enables sending at ten characters and
            // top5 enables verifying at five code characters.
            this.BtnSendotp.IsEnabled = false;
            this.BtnVerifyOTP.IsEnabled = false;

            // Gray is the normal placeholder colour; VerifyOTP turns it red after an invalid PIN.
            this.EnterPin.PlaceholderColor = Color.Gray;
            this.ReEnterPin.PlaceholderColor = Color.Gray;
        }
        //Mobile number validation
        private void ValidMobileLength(object sender, EventArgs e)
        {
            // Sending is enabled only at exactly ten characters, so 9 or 11 characters both
            // disable the button.
            if (Mobile.Text.Length == 10)
            {
                this.BtnSendotp.IsEnabled = true;
            }
            else
            {
                this.BtnSendotp.IsEnabled = false;
                return;
            }
        }
        private async void SendOTP(object sender, EventArgs e)
        {
            // Rejects anything but exactly ten characters before any network work; the check below
            // applies the same rule to the Entry supplied through the button's CommandParameter.
            if (Mobile.Text.Length == 0 || Mobile.Text.Length != 10)
            {
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("EnterRegister"), FunctionLib.Getfromresx("MsgOk"));
                return;
            }

            try
            {
                // The CommandParameter must be an Entry; if it is not, the cast yields null and
                // the resulting exception reaches the outer catch, which logs and rethrows.
                var s = sender as Button;
                var mobileEntry = s.CommandParameter as Entry;
                if (mobileEntry.Text.Length != 10)
                {

                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("EnterRegister"), FunctionLib.Getfromresx("MsgOk"));
                    return;
                }
                // For exactly this number the server lookup is skipped: the number is stored and
                // the code and PIN fields are shown at once, without setting IsBusy or requesting
                // a code.
                if (mobileEntry.Text == "0123456789")
                {

                    App.Mobilexx = Mobile.Text;
                    this.Opt1.IsVisible = true;
                    this.Opt2.IsVisible = true;
                    this.Opt3.IsVisible = true;
                    this.Opt4.IsVisible = true;
                    this.Opt5.IsVisible = true;
                    this.EnterPin.IsVisible = true;
                    this.ReEnterPin.IsVisible = true;
                    this.LblPin.IsVisible = true;
                    this.LblRePin.IsVisible = true;
                    this.LblOtp.IsVisible = true;
                    return;

                }
                try
                {
                    // Re-entry guard: a second tap while a lookup runs returns at once; each exit
                    // path below resets IsBusy to false.
                    if (IsBusy)
                        return;
                    IsBusy = true;

                    // The number is escaped before it becomes the query value of the registration
                    // check. GetResponse is synchronous, so the handler waits on the network here.
                    var request = WebRequest.Create("https://api.canemill.example/api/Register/CheckRegister?Mobilexx=" + Uri.EscapeDataString(mobileEntry.Text));
                    request.ContentType = "application/json";
                    request.Method = "GET";
                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        // Error statuses normally surface from GetResponse as a WebException
                        // handled by the catch below; this check only logs and reading continues.
                        if (response.StatusCode != HttpStatusCode.OK)
                            Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);


                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            var content = reader.ReadToEnd();

                            if (string.IsNullOrWhiteSpace(content))
                            {
                                Console.Out.WriteLine("Response contained empty body...");

                            }
                            else
                            {
                                // The body is a JSON string literal, so it is deserialized to
                                // string and compared with fixed replies; a reply matching none of
                                // them falls through to the code after the try, which opens
                                // MainPageTorlerix.
                                var reply = JsonConvert.DeserializeObject<string>(content);

                                // Unregistered number: a code is requested first, and the fields
                                // are shown only if RequestOtp returns true; on false the page
                                // stays as it was and only IsBusy is cleared.
                                if (reply == "Unregister")
                                {
                                    if (RequestOtp(mobileEntry.Text) == true)
                                    {
                                        // When App.NewCode is "New" the user must type and confirm
                                        // a PIN; otherwise both PIN entries are filled with
                                        // App.Pin01 and stay hidden, so VerifyOTP's PIN checks run
                                        // on that stored value.
                                        if (App.NewCode == "New")
                                        {
                                            this.LblPin.IsVisible = true;
                                            this.LblRePin.IsVisible = true;
                                            this.EnterPin.IsVisible = true;
                                            this.ReEnterPin.IsVisible = true;
                                        }
                                        else
                                        {
                                            this.EnterPin.Text = App.Pin01;
                                            this.ReEnterPin.Text = App.Pin01;
                                        }

                                        this.LblOtp.IsVisible = true;
                                        this.Opt1.IsVisible = true;
                                        this.Opt2.IsVisible = true;
                                        this.Opt3.IsVisible = true;
                                        this.Opt4.IsVisible = true;
                                        this.Opt5.IsVisible = true;
                                        App.Mobilexx = Mobile.Text;
                                        // Locking the number keeps the mobile posted by VerifyOTP
                                        // equal to the one the code was requested for.
                                        this.Mobile.IsReadOnly = true;
                                    }
                                    this.IsBusy = false;
                                    return;
                                }
                                // Number registered on another device: only a Yes in the dialog
                                // requests a new code and reveals the same fields as the
                                // unregistered branch; No leaves the page unchanged.
                                if (reply == "This number allready register with other device")
                                {
                                    var result = await DisplayAlert(FunctionLib.Getfromresx("AlertMsg"), FunctionLib.Getfromresx("UpdateDevice"), FunctionLib.Getfromresx("MsgYes"), FunctionLib.Getfromresx("MsgNo"));
                                    if (result == true)

                                    {
                                        if (RequestOtp(mobileEntry.Text) == true)
                                        {
                                            if (App.NewCode == "New")
                                            {
                                                this.LblPin.IsVisible = true;
                                                this.LblRePin.IsVisible = true;
                                                this.EnterPin.IsVisible = true;
                                                this.ReEnterPin.IsVisible = true;
                                            }
                                            else
                                            {
                                                this.EnterPin.Text = App.Pin01;
                                                this.ReEnterPin.Text = App.Pin01;
                                            }
                                            this.LblOtp.IsVisible = true;
                                            this.Opt1.IsVisible = true;
                                            this.Opt2.IsVisible = true;
                                            this.Opt3.IsVisible = true;
                                            this.Opt4.IsVisible = true;
                                            this.Opt5.IsVisible = true;
                                            App.Mobilexx = Mobile.Text;
                                            this.Mobile.IsReadOnly = true;
                                        }
                                    }
                                    else { }
                                    this.IsBusy = false;
                                    return;
                                }
                                // Not-registered reply: only an alert is shown, and Mobile stays
                                // editable so another number can be tried.
                                if (reply == "This number not register with SUGAR FACTORY")
                                {
                                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("NotRegistered"), FunctionLib.Getfromresx("MsgOk"));
                                    this.IsBusy = false;
                                    return;
                                }

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Network and parse failures show the full exception text, then clear IsBusy
                    // so the user can retry.
                    await DisplayAlert("Information!", ex.ToString(), "OK");
                    Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                    this.IsBusy = false;
                    return;
                }

                // Reached when the body is empty or the reply matches none of the three cases
                // above; the number is stored and the whole main page is replaced, not pushed onto
                // the navigation stack.
                this.IsBusy = false;
                App.Mobilexx = mobileEntry.Text;
                Application.Current.MainPage = new MainPageTorlerix();
                return;
            }
            catch (Exception ex)
            {
                // Failures outside the network block, such as a missing CommandParameter, are
                // logged and rethrown out of the event handler.
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                throw;
            }
        }
        /// <summary>
        /// Validates the PIN pair and the code, then posts them with device details; the reply
        /// decides between opening PinPage, staying on the page or ending the process.
        /// </summary>
        private async void VerifyOTP(object sender, EventArgs e)
        {

            // A null Text means an entry was never typed into; both entries are cleared, marked
            // red, and focus returns to the first.
            if (EnterPin.Text == null || ReEnterPin.Text == null)
            {
                this.EnterPin.Text = "";
                this.ReEnterPin.Text = "";
                this.EnterPin.PlaceholderColor = Color.Red;
                this.ReEnterPin.PlaceholderColor = Color.Red;
                this.EnterPin.Focus();
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("InValidPin"), FunctionLib.Getfromresx("MsgOk"));
                return;
            }
            // Both PINs must be exactly four characters, so "123" or "12345" is rejected the same
            // way.
            if (EnterPin.Text.Length != 4 || ReEnterPin.Text.Length != 4)
            {
                this.EnterPin.Text = "";
                this.ReEnterPin.Text = "";
                this.EnterPin.PlaceholderColor = Color.Red;
                this.ReEnterPin.PlaceholderColor = Color.Red;
                this.EnterPin.Focus();
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("InValidPin"), FunctionLib.Getfromresx("MsgOk"));
                return;
            }
            // Ordinal string comparison, so "1234" against "1243" fails and both entries are
            // cleared for a fresh attempt.
            if (this.EnterPin.Text != this.ReEnterPin.Text)
            {
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("NotSame"), FunctionLib.Getfromresx("MsgOk"));
                this.EnterPin.Text = ""; this.ReEnterPin.Text = "";
                this.EnterPin.PlaceholderColor = Color.Red;
                this.ReEnterPin.PlaceholderColor = Color.Red;
                this.EnterPin.Focus();
                return;
            }
            try
            {

                // Fewer than five code characters, e.g. four filled boxes giving "1234", stops
                // here with a prompt.
                if (OPtxx.Length != 5)
                {
                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("EnterOTP"), FunctionLib.Getfromresx("MsgOk"));
                    return;
                }
                try
                {
                    // JSON body assembled by concatenating the device details stored on App with
                    // the PIN, the code and the mobile number.
                    string myJson = "{\"deviceid\":\"" + App.DeviceID01 + "\",\"model\":\"" + App.Model01 + "\",\"ver\": \"" + App.Ver01 + "\",\"platform\":\"" + App.Platform01 + "\",\"manuf\":\"" + App.Manufacture01 + "\",\"pwdzz\":\"" + EnterPin.Text + "\",\"otpzz\":\"" + OPtxx + "\",\"mobile\":\"" + Mobile.Text + "\"}";



                    // ContentLength must be the UTF-8 byte count, not the string length; they
                    // differ once a value holds a non-ASCII character, e.g. "é" is one char but
                    // two bytes.
                    Byte[] myPostDataBytes = System.Text.Encoding.UTF8.GetBytes(myJson);
                    var request = WebRequest.Create("https://api.canemill.example/api/Register/PostOTP?Entryxx=1");
                    request.ContentType = "application/json";
                    request.Method = "POST";
                    request.ContentLength = myPostDataBytes.Length;
                    // The body has to be written in full before GetResponse sends the request.
                    using (System.IO.Stream requestStream = request.GetRequestStream())
                    {
                        //write bytes from Array to stream
                        requestStream.Write(myPostDataBytes, 0, myPostDataBytes.Length);
                        // Close stream
                        requestStream.Close();
                    }

                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                            Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);


                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            var content = reader.ReadToEnd();

                            if (string.IsNullOrWhiteSpace(content))
                            {
                                Console.Out.WriteLine("Response contained empty body...");

                            }
                            else
                            {
                                var reply = JsonConvert.DeserializeObject<string>(content);
                                // Success: the number is stored and PinPage replaces the main
                                // page.
                                if (reply == "Register Sucessfuly")
                                {
                                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("Register"), FunctionLib.Getfromresx("MsgOk"));
                                    App.Mobilexx = Mobile.Text;
                                    Application.Current.MainPage = new PinPage();
                                    return;
                                }
                                // Wrong code: the server text is shown and the page stays, so the
                                // boxes can be corrected; top5 calls VerifyOTP again whenever all
                                // five are filled.
                                if (reply == "Invalid OTP")
                                {
                                    await DisplayAlert("Information!", reply, "OK");
                                    return;

                                }
                                // Any other non-empty reply is shown and then the whole app
                                // process is terminated.
                                await DisplayAlert("Information!", reply, "OK");
                                FunctionLib.KillProcess(Process.GetCurrentProcess().Id);


                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures during the post show the exception text and keep the user on the
                    // page.
                    await DisplayAlert("Information!", ex.ToString(), "OK");
                    Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                    this.IsBusy = false;
                    return;
                }

                // The success and invalid-code paths return above; an empty response body ends up
                // here and, like success, opens PinPage.
                this.IsBusy = false;
                App.Mobilexx = Mobile.Text;
                Application.Current.MainPage = new PinPage();
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                throw;
            }
        }
        /// <summary>
        /// Asks the server to send a code to the number for this device and returns true only for
        /// the exact reply "OTP Send". It sets IsBusy, but the true path and the early false
        /// returns leave clearing it to the caller, which SendOTP does right after the call;
        /// unmatched replies and exceptions reach the end, which clears it.
        /// </summary>
        private Boolean RequestOtp(string Mobilexx)
        {
            try
            {
                this.IsBusy = true;
                var request = WebRequest.Create("https://api.canemill.example/api/Register/SendOPT?Mobilexx=" + Uri.EscapeDataString(Mobilexx) + "&Devicexx=" + App.DeviceID01);
                request.ContentType = "application/json";
                request.Method = "GET";

                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    // Unlike the lookup in SendOTP, a non-OK status here makes the request count
                    // as failed.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);
                        return false;
                    }
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        var content = reader.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(content))
                        {
                            Console.Out.WriteLine("Response contained empty body...");
                            return false;
                        }
                        else
                        {
                            var data = JsonConvert.DeserializeObject<string>(content);
                            // Only this exact reply counts as sent; the not-registered reply and
                            // any other text produce false.
                            if (data == "OTP Send")
                            {
                                return true;
                            }
                            else if (data == "This number not register with SUGAR FACTORY")
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the method then falls through to return false.
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
            }

            this.IsBusy = false;
            return false;
        }



        /// <summary>
        /// Returning true tells Xamarin.Forms the back press is handled, so the page is never
        /// popped; the confirmation runs on the main thread afterwards because the override must
        /// return synchronously.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert(FunctionLib.Getfromresx("AlertMsg"), FunctionLib.Getfromresx("ExitMsg"),
                    FunctionLib.Getfromresx("MsgYes"), FunctionLib.Getfromresx("MsgNo"));

                if (result)
                {
                    // Yes ends the app process outright instead of navigating back.
                    FunctionLib.KillProcess(Process.GetCurrentProcess().Id);
                }

            });
            return true;
        }

        private async void AddNew(object sender, EventArgs e)
        {
            // PushAsync needs this page to sit inside a NavigationPage; the new form opens on top
            // of this one.
            await Navigation.PushAsync(new NewClientRegistrationForm());

        }

        private void top1(object sender, TextChangedEventArgs e)
        {
            // Focus moves to the next code box on every text change, including deletions, so
            // clearing a box also jumps forward.
            this.Opt2.Focus();
        }

        private void top2(object sender, TextChangedEventArgs e)
        {
            this.Opt3.Focus();
        }

        private void top3(object sender, TextChangedEventArgs e)
        {
            this.Opt4.Focus();
        }

        private void top4(object sender, TextChangedEventArgs e)
        {
            this.Opt5.Focus();

        }

        private async void top5(object sender, TextChangedEventArgs e)
        {

            await Task.Delay(50);
            // Rebuilt after a 50 ms pause from all five boxes; a null box adds nothing, so one
            // empty box leaves four characters and verification disabled.
            OPtxx = Opt1.Text + Opt2.Text + Opt3.Text + Opt4.Text + Opt5.Text;
            if (OPtxx.Length == 5)
            {
                this.BtnVerifyOTP.IsEnabled = true;

            }
            else
            {
                this.BtnVerifyOTP.IsEnabled = false;
                return;
            }
            // With five characters verification starts at once; the code string is passed as
            // sender, which VerifyOTP ignores because it reads OPtxx itself.
            VerifyOTP(OPtxx, e);
        }

        private void ValidAndTab(object sender, TextChangedEventArgs e)
        {
            // Once the confirmation PIN reaches four characters, focus moves to the first code
            // box.
            if (ReEnterPin.Text.Length == 4)
            {
                this.Opt1.Focus();

            }
        }
    }
}
