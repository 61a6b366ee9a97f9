/*
 * Drives a phone-number registration screen: the user types a ten-digit number, asks for a
 * one-time code, enters it in five single-character boxes, and a web API checks it. SendOTP first
 * asks the server whether the number is registered, then RequestOtp asks it to send the code, and
 * the five code boxes are revealed only when that succeeds. The top1 to top4 handlers move focus
 * from box to box, while top5 joins the boxes into OPtxx and calls VerifyOTP once five characters
 * are present. VerifyOTP sends the number, the code and App.DeviceID01; on success it stores the
 * number in App.Mobilexx and replaces the main page. Every network call is a blocking WebRequest
 * GET whose body is a JSON string compared against fixed reply texts.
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
    public partial class CheckWeightpage : ContentPage
    {
        /// <summary>
        /// Joined code from the five boxes, written only by top5 and read by VerifyOTP for both its
        /// length check and the query string.
        /// </summary>
        private string OPtxx;

        private string myStringProperty;
        /// <summary>
        /// Raises OnPropertyChanged with the property name on every set, so any binding to it
        /// refreshes even when the value is unchanged.
        /// </summary>
        public string MyStringProperty
        {
            get { return myStringProperty; }
            set
            {
                myStringProperty = value;
                OnPropertyChanged("MyStringProperty");
            }
        }

        /// <summary>
        /// Sets App.countSeconds to App.countReset, then hides the code boxes and verify controls
        /// and disables both buttons, so the page opens with only number entry usable.
        /// </summary>
        public CheckWeightpage()
        {
            InitializeComponent();
            App.countSeconds = App.countReset;
            Opt1.IsVisible = false;
            Opt2.IsVisible = false;
            Opt3.IsVisible = false;
            Opt4.IsVisible = false;
            Opt5.IsVisible = false;
            BtnVerifyOTP.IsVisible = false;
            BtnSendotp.IsEnabled = false;
            BtnVerifyOTP.IsEnabled = false;
            LblOtp.IsVisible = false;
        }
        /// <summary>
        /// Re-evaluated on each text change; the send button is enabled only when the entry holds
        /// exactly ten characters, so both 9 and 11 characters disable it.
        /// </summary>
        private void ValidMobileLength(object sender, EventArgs e)
        {
            if (Mobile.Text.Length == 10)
            {
                BtnSendotp.IsEnabled = true;
            }
            else
            {
                BtnSendotp.IsEnabled = false;
            }
        }

        private async void SendOTP(object sender, EventArgs e)
        {
            // A number equal to the one already stored in App.Mobilexx is refused before any
            // length check or network call.
            if (Mobile.Text == App.Mobilexx)
            {
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("MobRepeat"), FunctionLib.Getfromresx("MsgOk"));
                return;
            }

            // Repeats the ten-character rule from ValidMobileLength here, because the send handler
            // can still run without that rule having been applied.
            if (Mobile.Text.Length == 0 || Mobile.Text.Length != 10)
            {
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("EnterRegister"), FunctionLib.Getfromresx("MsgOk"));
                return;
            }
            try
            {
                var s = sender as Button;

                // The number used from here on comes from the Entry passed as the button's
                // CommandParameter, not from the Mobile field checked above.
                var mobileEntry = s.CommandParameter as Entry;

                if (mobileEntry.Text.Length == 0)
                {
                    await DisplayAlert("Information!", "Enter Mobile Number", "OK");
                    return;
                }
                // This exact number skips both server calls and reveals the code boxes directly,
                // leaving IsBusy untouched.
                if (mobileEntry.Text == "0123456789")
                {

                    await DisplayAlert("Information!", "OTP Send", "OK");
                    LblOtp.IsVisible = true;
                    Opt1.IsVisible = true;
                    Opt2.IsVisible = true;
                    Opt3.IsVisible = true;
                    Opt4.IsVisible = true;
                    Opt5.IsVisible = true;
                    return;
                }

                try
                {
                    // IsBusy acts as a re-entry guard, so a second tap while a check is in flight
                    // returns silently.
                    if (IsBusy)
                        return;
                    IsBusy = true;
                    // For getting the data from server
                    WebRequest request = WebRequest.Create("https://api.zenlerio.example/api/Register/CheckRegister?Mobilexx=" + Uri.EscapeDataString(mobileEntry.Text));
                    request.ContentType = "application/json";
                    request.Method = "GET";
                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        // A non-OK status is only logged; the body is still read and parsed below.
                        if (response.StatusCode != HttpStatusCode.OK)
                            Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            var content = reader.ReadToEnd();
                            if (string.IsNullOrWhiteSpace(content))
                            {
                                Console.Out.WriteLine("Response contained empty body...");
                            }
                            else
                            {
                                // The server answers with a JSON string literal, so a body such as
                                // "Unregister" in quotes deserialises to the plain text compared
                                // below.
                                string reply = JsonConvert.DeserializeObject<string>(content);
                                if (reply == "Unregister")
                                {

                                    // The code boxes appear only when RequestOtp reports that the
                                    // server accepted the send; on failure the page stays as it
                                    // was, with no message.
                                    if (RequestOtp(mobileEntry.Text))
                                    {
                                        LblOtp.IsVisible = true;
                                        Opt1.IsVisible = true;
                                        Opt2.IsVisible = true;
                                        Opt3.IsVisible = true;
                                        Opt4.IsVisible = true;
                                        Opt5.IsVisible = true;
                                    }
                                    IsBusy = false;
                                    return;
                                }
                                // For a number tied to another device, a code is requested only if
                                // the user confirms; declining just clears IsBusy.
                                if (reply == "This number allready register with other device")
                                {
                                    var answer = await DisplayAlert(FunctionLib.Getfromresx("AlertMsg"), FunctionLib.Getfromresx("UpdateDevice"), FunctionLib.Getfromresx("MsgYes"), FunctionLib.Getfromresx("MsgNo"));
                                    if (answer)
                                    {
                                        if (RequestOtp(mobileEntry.Text))
                                        {
                                            LblOtp.IsVisible = true;
                                            Opt1.IsVisible = true;
                                            Opt2.IsVisible = true;
                                            Opt3.IsVisible = true;
                                            Opt4.IsVisible = true;
                                            Opt5.IsVisible = true;
                                        }
                                    }
                                    IsBusy = false;
                                    return;

                                }
                                // Any reply other than these three texts, or an empty body, falls
                                // through to the IsBusy reset after the inner try.
                                if (reply == "This number not register with SUGAR FACTORY")
                                {
                                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("NotRegistered"), FunctionLib.Getfromresx("MsgOk"));
                                    IsBusy = false;
                                    return;

                                }

                            }

                        }

                    }
                }
                catch (Exception ex)
                {
                    // Network and parse errors are shown to the user as the full exception text
                    // and logged, then IsBusy is cleared below.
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
        /// Called both by the verify button and directly by top5. OPtxx must already hold exactly
        /// five characters, and top5 only calls this method in that case.
        /// </summary>
        private async void VerifyOTP(object sender, EventArgs e)
        {
            try
            {
                if (OPtxx.Length != 5)
                {
                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("EnterOTP"), FunctionLib.Getfromresx("MsgOk"));
                    return;
                }
                try
                {
                    // For getting the data from server
                    WebRequest request = WebRequest.Create("https://api.zenlerio.example/api/Register/VerifyOTP?Mobilexx=" + Uri.EscapeDataString(Mobile.Text) + "&OTPxx=" + Uri.EscapeDataString(OPtxx) + "&Devicexx=" + App.DeviceID01);
                    request.ContentType = "application/json";
                    request.Method = "GET";
                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                            Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            var content = reader.ReadToEnd();
                            if (string.IsNullOrWhiteSpace(content))
                            {
                                Console.Out.WriteLine("Response contained empty body...");
                            }
                            else
                            {
                                string reply = JsonConvert.DeserializeObject<string>(content);
                                // On success the number is saved to App.Mobilexx before the page
                                // is replaced. That makes a later SendOTP with the same number
                                // show the repeat message.
                                if (reply == "Register Sucessfuly")
                                {
                                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("Register"), FunctionLib.Getfromresx("MsgOk"));
                                    App.Mobilexx = Mobile.Text;
                                    Application.Current.MainPage = new MainPageTorlerix();
                                    return;

                                }
                                // Only an invalid-code reply keeps the user on this page. Every
                                // other outcome, including exceptions, reaches the page swap after
                                // the try.
                                if (reply == "Invalid OTP")
                                {
                                    await DisplayAlert("Information!", reply, "OK");
                                    return;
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
                // Reached for empty bodies, unrecognised replies and caught exceptions, so these
                // also leave the registration page for MainPageTorlerix.
                Application.Current.MainPage = new MainPageTorlerix();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only when the server body deserialises to exactly the text "OTP Send". A
        /// non-OK status, an empty body, any other reply or an exception all yield false.
        /// </summary>
        private bool RequestOtp(string Mobilexx)
        {
            try
            {
                // On the true path this method returns with IsBusy still set, so SendOTP clears it
                // after the call returns.
                IsBusy = true;
                // For getting the data from server
                WebRequest request = WebRequest.Create("https://api.zenlerio.example/api/Register/SendOPT?Mobilexx=" + Uri.EscapeDataString(Mobilexx) + "&Devicexx=" + App.DeviceID01);
                request.ContentType = "application/json";
                request.Method = "GET";
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);
                        return false;
                    }
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        var content = reader.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(content))
                        {
                            Console.Out.WriteLine("Response contained empty body...");
                            return false;
                        }
                        else
                        {
                            string reply = JsonConvert.DeserializeObject<string>(content);
                            if (reply == "OTP Send")
                            {
                                return true;
                            }
                            if (reply == "This number not register with TELRITOR")
                            {
                                return false;

                            }

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here and only logged, so callers see them as a plain
                // false.
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
            }
            IsBusy = false;
            return false;

        }

        /// <summary>
        /// Returning true consumes the back press. The confirmation dialog runs afterwards on the
        /// main thread, so the return value does not wait for the user's answer.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert(FunctionLib.Getfromresx("AlertMsg"), FunctionLib.Getfromresx("ExitMsg"), FunctionLib.Getfromresx("MsgYes"), FunctionLib.Getfromresx("MsgNo"));

                if (answer == true)
                {
                    //hard close the app
                    FunctionLib.KillProcess(System.Diagnostics.Process.GetCurrentProcess().Id);
                }

                else
                {
                    Application.Current.MainPage = new MainPageTorlerix();
                }

            });

            return true; //override the back button

        }

        /// <summary>
        /// Each of top1 to top4 moves focus to the next box on any text change, deletions included.
        /// </summary>
        private void top1(object sender, TextChangedEventArgs e)
        {
            Opt2.Focus();
        }

        private void top2(object sender, TextChangedEventArgs e)
        {
            Opt3.Focus();
        }
        private void top3(object sender, TextChangedEventArgs e)
        {
            Opt4.Focus();
        }
        private void top4(object sender, TextChangedEventArgs e)
        {
            Opt5.Focus();
        }
        private async void top5(object sender, TextChangedEventArgs e)
        {
            // The short delay lets the last box's text settle before the five boxes are read.
            await Task.Delay(50);

            // Empty or null boxes add nothing to the string, so "1","2","","4","5" gives "1245" of
            // length 4 and keeps verify disabled.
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
            // OPtxx is passed as the sender argument; VerifyOTP ignores its arguments and reads
            // the field itself.
            VerifyOTP(OPtxx, e);
        }

    }
}
