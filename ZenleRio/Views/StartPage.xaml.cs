/*
 * A start page that runs when shown: on Android it first asks a web API for the latest version and
 * prompts for an update, then, if the device is online, it copies device details into static
 * fields on App and asks a second API whether this device ID is registered. Depending on the reply
 * it opens the registration page, shows a message, or stores the returned value and opens the PIN
 * page. Both request methods share the page's IsBusy flag as a guard, so checkVersion has to clear
 * it before GetMyPhoneNumber runs, or the second call returns at once.
 */
using ZenleRio.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        private string myStringProperty;
        public string MyStringProperty
        {
            get => myStringProperty;
            // Every assignment also sets App.CurrentLanguage: for example, App.Aver01 = 6 gives
            // "GU" and 5 gives "EN". The change is raised under the literal name
            // "MyStringProperty", so bindings must use that exact name.
            set
            {
                if (App.Aver01 >= 6)
                {
                    App.CurrentLanguage = "GU";
                }
                else
                {
                    App.CurrentLanguage = "EN";
                }

                myStringProperty = value;
                OnPropertyChanged("MyStringProperty");
            }
        }

        public StartPage()
        {
            InitializeComponent();
        }

        [Obsolete]
        protected override async void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // The version check is awaited before the device lookup starts, so an update
                // prompt appears before any navigation and IsBusy is free again by then.
                await checkVersion();
            }
            base.OnAppearing();


            if (CrossConnectivity.Current.IsConnected)
            {
                // GetMyPhoneNumber is async void, so it is not awaited here; it handles its own
                // exceptions and OnAppearing finishes without waiting for its navigation.
                await Task.Delay(100);
                GetMyPhoneNumber();
            }
            else
            {
                await DisplayAlert("Connection Error", "Please check your Internet Connection", "Ok");
            }

        }

        [Obsolete]
        private async Task checkVersion()
        {
            try
            {
                // If IsBusy is already set, the method returns inside the try, skips the reset at
                // the end and leaves the flag as it found it.
                if (IsBusy) return;
                IsBusy = true;


                WebRequest request = WebRequest.Create(
                  @"https://api.zenlerio.example/api/versioncheck/checkversion");

                request.ContentType = "application/json";
                request.Method = "GET";


                using (HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse)
                {
                    // A status other than OK is only logged; the body is still read and parsed
                    // below.
                    if (response.StatusCode != HttpStatusCode.OK)
                        Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        var content = reader.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(content)) {
                            Console.Out.WriteLine("Response contained empty body...");
                        }
                        else
                        {
                            var jdata = JsonConvert.DeserializeObject<VersionTb>(content);

                            // Only the first two parts of the installed version are compared. For
                            // example, "2.3.1" becomes "2.3" and then 2.3, so a server row with
                            // Version 2.4 triggers the alert and 2.3 does not. Each row in Table
                            // is checked, so several newer rows show several alerts.
                            foreach (VersionTab table1 in jdata.Table)
                            {
                                    string localversion = Xamarin.Essentials.VersionTracking.CurrentVersion;
                                    if (table1.Version > Convert.ToDouble(string.Join(".", localversion.Split('.').Take(2)), CultureInfo.InvariantCulture))
                                    {
                                        await DisplayAlert("Alert", "Please Update the Latest version of App", "Ok");
                                    // The store page is opened only when ForceUpdate is exactly
                                    // "Y"; any other value leaves just the alert.
                                    if (table1.ForceUpdate == "Y")
                                    {
                                        Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=com.ZenleRio.ZenleRio"));
                                    }
                                }
                            }
                            IsBusy = false;
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a network or JSON error, shows the full exception text to
                // the user and then falls through to clear IsBusy.
                await DisplayAlert("Infromation!", ex.ToString(), "OK");
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
            }

            IsBusy = false;
        }
        [Obsolete]
        private async void GetMyPhoneNumber()
        {
            try
            {
                if (IsBusy) return;

                IsBusy = true;
                App.DeviceID01 = CrossDeviceInfo.Current.Id;
                App.Ver01 = CrossDeviceInfo.Current.Version;
                App.Model01 = CrossDeviceInfo.Current.Model;
                App.NewCode = "New";
                App.Platform01 = Convert.ToString(CrossDeviceInfo.Current.Platform);
                App.Manufacture01 = CrossDeviceInfo.Current.Manufacturer;
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS only the last 22 characters of the device ID are kept. An ID shorter
                    // than 22 characters makes Substring throw, and the catch below turns that
                    // into an alert.
                    int len = App.DeviceID01.Length;

                    App.DeviceID01 = App.DeviceID01.Substring(len - 22, 22);
                }



                WebRequest request = WebRequest.Create(
                 @"https://api.zenlerio.example/api/Register/VerifyDevice?Devicexx=" + App.DeviceID01);
                request.ContentType = "application/json";
                request.Method = "GET";


                using (HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse)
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
                            // The body is parsed as a JSON string, so a quoted value such as
                            // "Unregister" is compared without its quotes.
                            var jdata = JsonConvert.DeserializeObject<string>(content);

                            if (jdata == "Unregister")
                            {
                                await Navigation.PushModalAsync(new NavigationPage(new RegisterPageNew()));
                            }
                            else if (jdata == "Server Not Connected")
                            {
                                await DisplayAlert("Information!",
                                      jdata, "OK");
                            }
                            else
                            {
                                // Any reply other than the two fixed strings is stored in
                                // App.Mobilexx before PinPage opens, so that page can read it.
                                App.Mobilexx = jdata;
                                await Navigation.PushModalAsync(new NavigationPage(new PinPage()));
                                IsBusy = false;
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
            // This is reached after the registration page opens, after the message is shown, after
            // an empty body, or after an exception, and it frees the guard for the next
            // appearance.
            IsBusy = false;
        }

    }


}
