/*
 * A four-box PIN entry page that sends the typed PIN with the device id to a web service and, on a
 * "Valid" reply, replaces the app's main page and stores the PIN on App. The box handlers move
 * focus forward, and a text change in the fourth box joins the four texts into OPtxx and calls
 * CheckPIN directly. CheckPIN checks the length and the IsBusy flag, makes a GET request, reads
 * the body as a JSON string and branches on its value. The back button asks for confirmation
 * before ending the process.
 */
using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Forms;
using ZenleRio.Models;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Diagnostics;

namespace ZenleRio.Views
{
    public partial class PinPage : ContentPage
    {
        public PinPage()
        {
            InitializeComponent();
            // The check button starts disabled, and nothing in this class enables it.
            btnchkpin.IsEnabled = false;
            Opt1.Focus();
        } 

        async void ResetPIN(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new ResetPINPage()));
        }

        /// <summary>
        /// Built only in top4 by joining the four box texts, so "1","2","3","4" gives "1234".
        /// </summary>
        string OPtxx;
        async void CheckPIN(object sender, EventArgs e)
        {

            // Anything but four characters stops here before IsBusy is touched; clearing one box,
            // for example, leaves "123" with length 3.
            if (OPtxx.Length != 4)
            {
                await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("InValidPin"), FunctionLib.Getfromresx("MsgOk"));
                return;
            }


            try
            {
                if (OPtxx.Length != 4)
                {
                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("InValidPin"), FunctionLib.Getfromresx("MsgOk"));
                    return;
                }
                try
                {
                    // IsBusy blocks a second request while one is running.
                    if (IsBusy)
                        return;

                    IsBusy = true;
                    // The PIN is escaped with Uri.EscapeDataString, while the device id is
                    // appended as it stands.
                    WebRequest req = WebRequest.Create("https://api.zenlerio.example/api/Register/VerifyPin?Devicexx="+App.DeviceID01+"&Pinxx="+Uri.EscapeDataString(OPtxx));
                    req.ContentType = "application/json";
                    req.Method = "GET";
                    // GetResponse blocks until the server answers, and an error status normally
                    // raises a WebException that the catch below shows.
                    using (HttpWebResponse response = req.GetResponse() as HttpWebResponse)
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

                                // The body must be a JSON string literal, so the text "Valid"
                                // wrapped in quotes becomes Valid.
                                var reply = JsonConvert.DeserializeObject<string>(content);
                                if (reply == "Valid")
                                {
                                    Application.Current.MainPage = new MainPageTorlerix();
                                    App.Pin01 = OPtxx;
                                    return;
                                }
                                else if (reply == "Server Not Connected")
                                {
                                    await DisplayAlert("Information!", reply, "OK");
                                }
                                else
                                {
                                    //invalid
                                    await Navigation.PushModalAsync(new NavigationPage(new PinPage()));
                                    // Vibrates once with the default length, then for one second.
                                    var duration = TimeSpan.FromSeconds(1);
                                    Vibration.Vibrate();
                                    Vibration.Vibrate(duration);
                                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("InValidPin"), FunctionLib.Getfromresx("MsgOk"));
                                    return;
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Shows the full exception text to the user.
                    await DisplayAlert("Information!", ex.ToString(), "OK");
                    Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                }


                // Reached after the not-connected reply, an empty body or a caught exception; the
                // Valid and invalid branches return earlier and leave IsBusy set.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        protected override bool OnBackButtonPressed()
        {
            // The prompt runs on the main thread because this override must return at once, and
            // returning true keeps the default back navigation from happening.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(FunctionLib.Getfromresx("AlertMsg"), FunctionLib.Getfromresx("ExitMsg"), FunctionLib.Getfromresx("MsgYes"), FunctionLib.Getfromresx("MsgNo")))
                {
                    // Passes this process's own id to FunctionLib.KillProcess only after the user
                    // picks Yes.
                    FunctionLib.KillProcess(Process.GetCurrentProcess().Id);
                }
            });
            return true;
        }

        /// <summary>
        /// Each box handler moves focus to the next box, so typing flows from Opt1 through Opt4.
        /// </summary>
        void top1(object sender, EventArgs e)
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

        async void top4(object sender, TextChangedEventArgs e)
        {
            // Waits 50 ms before reading the boxes, and any text change in Opt4, even clearing it,
            // starts a check.
            await Task.Delay(50);
            OPtxx = Opt1.Text + Opt2.Text + Opt3.Text + Opt4.Text;
            CheckPIN(OPtxx, e);
        }
    }
}
