/*
 * Runs a three-step PIN reset flow on a Xamarin.Forms page: check the mobile number, collect a
 * five-box OTP, then post a new four-digit PIN. VerifyMobile asks the server whether the number
 * may reset and, on "OK", calls RequestOtp to have an OTP sent before showing the OTP and PIN
 * fields. The top1 to top4 handlers move focus between the OTP boxes, and top5 joins them into
 * OPtxx and triggers CheckAndResetPIN. That method validates both PIN entries and posts them with
 * OPtxx and device details. On success it records the number in App.Mobilexx and replaces the main
 * page with PinPage.
 */
using System;
using System.IO;
using System.Net;
using ZenleRio.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPINPage
    {
        /// <summary>
        /// Holds the OTP that top5 builds; CheckAndResetPIN reads it and requires exactly 5
        /// characters.
        /// </summary>
        private string OPtxx;
        /// <summary>
        /// Starts the page at the first step: only the mobile entry and a disabled send button are
        /// usable, and the OTP and PIN controls stay hidden until VerifyMobile reveals them.
        /// </summary>
        public ResetPINPage()
        {
            InitializeComponent();
            EnterMobile.IsReadOnly = false;
            Opt1.IsVisible = false;
            Opt2.IsVisible = false;
            Opt3.IsVisible = false;
            Opt4.IsVisible = false;
            Opt5.IsVisible = false;
            BtnVerifyOTP.IsVisible = false;
            LblPin.IsVisible = false;
            LblRePin.IsVisible = false;
            LblOtp.IsVisible = false;
            EnterPin.IsVisible = false;
            ReEnterPin.IsVisible = false;
            BtnSendotp.IsEnabled = false;
            BtnVerifyOTP.IsEnabled = false;
            EnterPin.PlaceholderColor = Color.Gray;
            ReEnterPin.PlaceholderColor = Color.Gray;
        }
        void ValidMobileLength(object sender, EventArgs e)
        {
            // Enables sending only at exactly 10 characters, so "98765" (length 5) or an
            // 11-character entry keeps the button disabled.
            if (EnterMobile.Text.Length == 10)
            {
               BtnSendotp.IsEnabled = true;
            }
            else
            {
               BtnSendotp.IsEnabled = false;
            }
        }

        /// <summary>
        /// Also called directly from top5 once all five OTP boxes are filled, with the OTP string
        /// as sender.
        /// </summary>
        async void CheckAndResetPIN(object sender, EventArgs e)
        {
            // A mismatch clears both entries, marks their placeholders red and refocuses the
            // first; "1234" against "1243" stops here, while two null entries compare equal and
            // reach the null check below.
            if (EnterPin.Text != ReEnterPin.Text)
            {
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("NotSame"), FunctionLib.Getfromresx("MsgOk"));   
                EnterPin.Text = "";
                ReEnterPin.Text = "";
                EnterPin.PlaceholderColor = Color.Red;
                ReEnterPin.PlaceholderColor = Color.Red;
                EnterPin.Focus();
                return;
            }
            if (EnterPin.Text == null || ReEnterPin.Text == null)
            {
                EnterPin.Text = "";
                ReEnterPin.Text = "";
                EnterPin.PlaceholderColor = Color.Red;
                ReEnterPin.PlaceholderColor = Color.Red;
                EnterPin.Focus();
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("InValidPin"), FunctionLib.Getfromresx("MsgOk"));    
                return;
            }

            // Only length is checked, so exactly four characters pass; "123" or "12345" is
            // rejected the same way as a missing PIN.
            if (EnterPin.Text.Length != 4 || ReEnterPin.Text.Length != 4)
            {
                EnterPin.Text = "";
                ReEnterPin.Text = "";
                EnterPin.PlaceholderColor = Color.Red;
                ReEnterPin.PlaceholderColor = Color.Red;
                EnterPin.Focus();
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("InValidPin"), FunctionLib.Getfromresx("MsgOk"));    
                return;
            }

            try
            {
                // OPtxx is filled by top5; anything other than five joined characters asks the
                // user to enter the OTP.
                if (OPtxx.Length != 5)
                {
                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("EnterOTP"), FunctionLib.Getfromresx("MsgOk"));  
                    return;
                }

                try
                {
                    // The JSON body is built by string concatenation, so the field names pwdzz,
                    // otpzz and mobile must match what the PostOTP endpoint expects.
                    var datastr = "{\"deviceid\":\"" + App.DeviceID01 + "\",\"model\":\"" + App.Model01 + "\",\"ver\": \"" + App.Ver01 + "\",\"platform\":\"" + App.Platform01 + "\",\"manuf\":\"" + App.Manufacture01 + "\",\"pwdzz\":\"" + EnterPin.Text + "\",\"otpzz\":\"" + OPtxx + "\",\"mobile\":\"" + EnterMobile.Text + "\"}";
                    byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(datastr);
                    var request = WebRequest.Create(@"https://api.caneportal.example/api/Register/PostOTP?Entryxx=0");
                    request.ContentType = "application/json";
                    request.Method = "POST";
                    // ContentLength is the UTF-8 byte count, not the character count, so
                    // multi-byte device details still match the written stream.
                    request.ContentLength = byteArray.Length;
                    using (var dataStream = request.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                        dataStream.Close();
                    }
                    using (var response = request.GetResponse() as HttpWebResponse)
                    {
                        // A null or non-OK response is only logged; the body is still read below.
                        if (response?.StatusCode != HttpStatusCode.OK)
                            Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response?.StatusDescription);
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            var content = reader.ReadToEnd();
                            if (string.IsNullOrWhiteSpace(content))
                            {
                                Console.Out.WriteLine("Response contained empty body...");
                            }
                            else
                            {
                                // The server replies with a JSON string literal, so deserializing
                                // to string yields the bare message compared below.
                                var reply = JsonConvert.DeserializeObject<string>(content);

                                // Success stores the mobile number for later pages and replaces
                                // the whole navigation root with PinPage.
                                if (reply == "Register Sucessfuly")
                                {
                         
                                        await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("PinChange"), FunctionLib.Getfromresx("MsgOk")); 
                                        App.Mobilexx = EnterMobile.Text;
                                        Application.Current.MainPage = new PinPage();
                                        return;
                                 
                                }
                                if (reply == "Invalid OTP")
                                {
                                    await DisplayAlert("Information!", reply, "OK");
                                    return;
                                }

                                // Any reply other than the two handled above is shown to the user,
                                // then FunctionLib.KillProcess is called with the current process
                                // id.
                                await DisplayAlert("Information!", reply, "OK");
                                FunctionLib.KillProcess(System.Diagnostics.Process.GetCurrentProcess().Id);

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Information!", ex.ToString(), "OK");
                    Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                }
                // Reached when the inner block ends without returning, such as an empty body or a
                // caught exception; the page still records the number and moves to PinPage.
                IsBusy = false;
                App.Mobilexx = EnterMobile.Text;
                Application.Current.MainPage = new PinPage();
            }
            catch (Exception ex)
            {
                // The outer handler logs and rethrows with "throw;", keeping the original stack
                // trace.
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Handles the send-OTP button: checks the typed number, confirms it with the server, and
        /// on "OK" requests the OTP through RequestOtp.
        /// </summary>
        async void VerifyMobile(object sender, EventArgs e)
        {
            if (EnterMobile.Text.Length != 10)
            {
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("EnterRegister"), FunctionLib.Getfromresx("MsgOk"));
                return;
            }
            try
            {
                // The number sent to the server comes from the Entry passed as the button's
                // CommandParameter, while the length check above reads EnterMobile.
                Entry mobileEntry = (sender as Button)?.CommandParameter as Entry;
                try
                {
                    // IsBusy guards against a second tap starting another request while one is in
                    // progress.
                    if (IsBusy)
                    {
                        return;
                    }
                    {
                        IsBusy = true;
                        // The mobile text is URL-escaped; the device id is appended as it stands.
                        var request = WebRequest.Create(@"https://api.caneportal.example/api/Register/VerifyMobile?VMobilexx=" + Uri.EscapeDataString(mobileEntry?.Text) + "&VDevicexx=" + App.DeviceID01);
                        request.ContentType = "application /json";
                        request.Method = "GET";
                        using (var response = request.GetResponse() as HttpWebResponse)
                        {
                            if (response?.StatusCode != HttpStatusCode.OK)
                                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response?.StatusDescription);
                            using (var reader = new StreamReader(response.GetResponseStream()))
                            {
                                var content = reader.ReadToEnd();
                                if (string.IsNullOrWhiteSpace(content))
                                {
                                    Console.Out.WriteLine("Response contained empty body...");
                                }
                                else
                                {
                                    // Three outcomes are handled: "OK" proceeds, the
                                    // not-registered reply shows the NotRegistered message, and
                                    // any other reply shows NotAllowed.
                                    var reply = JsonConvert.DeserializeObject<string>(content);
                                    if (reply == "OK")
                                    {
                                        // The OTP fields and PIN entries appear only when
                                        // RequestOtp reports the OTP was sent; otherwise the page
                                        // stays on the mobile step.
                                        if (RequestOtp(mobileEntry?.Text))
                                        {
                                            EnterMobile.IsReadOnly = true;
                                            Opt1.IsVisible = true;
                                            Opt2.IsVisible = true;
                                            Opt3.IsVisible = true;
                                            Opt4.IsVisible = true;
                                            Opt5.IsVisible = true;
                                            EnterPin.IsVisible = true;
                                            ReEnterPin.IsVisible = true;
                                            LblPin.IsVisible = true;
                                            LblRePin.IsVisible = true;
                                            LblOtp.IsVisible = true;
                                        }
                                        // Clears the busy flag RequestOtp set, since RequestOtp
                                        // returns early on success without clearing it.
                                        IsBusy = false;
                                        return;
                                    }
                                    else if (reply == "This number not register with SUGAR FACTORY")
                                    {
                                        await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("NotRegistered"), FunctionLib.Getfromresx("MsgOk"));  
                                        IsBusy = false;
                                    }
                                    else
                                    {
                                        await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("NotAllowed"), FunctionLib.Getfromresx("MsgOk"));  
                                        IsBusy = false;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
               
                    await DisplayAlert("Information!", ex.ToString(), "OK");
                    Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Synchronously asks the server to send an OTP and returns true only for the "OTP Send"
        /// reply; every other outcome, including exceptions, returns false.
        /// </summary>
        private bool RequestOtp(string Mobilexx)
        {
     

            try
            {
                    IsBusy = true;
                    var request = WebRequest.Create(@"https://api.caneportal.example/api/Register/SendOPT?Mobilexx=" + Uri.EscapeDataString(Mobilexx) + "&Devicexx=" + App.DeviceID01);
                    request.ContentType = "application/json";
                    request.Method = "GET";
                    using (var response = request.GetResponse() as HttpWebResponse)
                    {
                        // A null response also fails this check, because the null-conditional
                        // yields a null status that differs from OK.
                        if (response?.StatusCode != HttpStatusCode.OK)
                        {
                            Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response?.StatusDescription);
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
                                var reply = JsonConvert.DeserializeObject<string>(content);
                                if (reply == "OTP Send")
                                {
                                    return true;
                                }
                                if (reply == "This number not register with SUGAR FACTORY")
                                {
                                    return false;
                                }
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
            }
            // Reached after an unrecognised reply or a caught exception; the early returns above
            // leave IsBusy to the caller.
            IsBusy = false;
            return false;
        }

        /// <summary>
        /// Returning true stops the default back navigation; the exit prompt runs asynchronously on
        /// the main thread.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var action = await DisplayAlert(FunctionLib.Getfromresx("AlertMsg"), FunctionLib.Getfromresx("ExitMsg"), FunctionLib.Getfromresx("MsgYes"), FunctionLib.Getfromresx("MsgNo"));

                // Choosing the Yes option calls FunctionLib.KillProcess with the current process
                // id; No leaves the page as it is.
                if (action == true)
                {
                    FunctionLib.KillProcess(System.Diagnostics.Process.GetCurrentProcess().Id);
                }
            });
            return true;
        }
        /// <summary>
        /// Each of top1 to top4 fires on any text change in its box and moves focus to the next
        /// box, so typing one digit advances the cursor.
        /// </summary>
        void top1(object sender, TextChangedEventArgs e)
        {

            Opt2.Focus();
        }
        void top2(object sender, TextChangedEventArgs e)
        {
            Opt3.Focus();
          
        }
        void top3(object sender, TextChangedEventArgs e)
        {
            Opt4.Focus();
           
        }
        void top4(object sender, TextChangedEventArgs e)
        {
            Opt5.Focus();
            
        }
        async void top5(object sender, TextChangedEventArgs e)
        {
            await System.Threading.Tasks.Task.Delay(50);
            // Null box text concatenates as empty, so boxes "1","2","3", null, null give "123",
            // length 3, which disables the verify button and returns.
            OPtxx = Opt1.Text + Opt2.Text + Opt3.Text + Opt4.Text + Opt5.Text;
            if (OPtxx.Length == 5)
            {
                BtnVerifyOTP.IsEnabled = true;
            }
            else
            {
                BtnVerifyOTP.IsEnabled = false;
                return;
            }
            // A complete five-character OTP starts the PIN reset at once, without waiting for the
            // verify button.
            CheckAndResetPIN(OPtxx, e);
        }
    }
}
