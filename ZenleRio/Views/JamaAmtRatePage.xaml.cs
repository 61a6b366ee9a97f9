/*
 * A Xamarin.Forms page that lists Jama items through JamaRakamViewModel and lets the user submit
 * either an amount or a rate for one item. The constructor stores its code in the static
 * App.Frcd02xx, and AmtSubmit reads that shared value, not a field, when it builds the request.
 * AmtSubmit checks the item, sends a GET with the code, amount and rate as query parameters, and
 * shows the JSON string reply in an alert. IsBusy keeps submits from overlapping.
 */
using ZenleRio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net;
using Newtonsoft.Json;
using System.IO;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JamaAmtRatePage : ContentPage
    {
        JamaRakamViewModel viewModel;

        public JamaAmtRatePage(long frcdxx = 0)
        {
            InitializeComponent();

            App.Frcd02xx = frcdxx;

            BindingContext = viewModel = new JamaRakamViewModel(frcdxx);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Items load only while the list is empty, so coming back to the page does not fetch
            // them again.
            if (viewModel.Jamas.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);
        }


        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as Jama;

        }

        private async void AmtSubmit(object sender, System.EventArgs e)
        {
            var submit = sender as Button;
            // The tapped button's CommandParameter carries the row's Jama item.
            var jama = submit.CommandParameter as Jama;
            try
            {

                // IsBusy is set before the first await, so a second tap while a request is pending
                // returns at once.
                if (IsBusy)
                    return;

                IsBusy = true;

                // Only one of Rate and Amount may be nonzero: Rate 5 with Amount 1000 is rejected,
                // while both zero passes on.
                if (jama.Rate != 0 && jama.Amount != 0)
                {
                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("BothAR"), "Ok");
                    IsBusy = false;
                    return;
                }

                // A rate of 100 passes and 101 is rejected, and a rejected rate is reset to 0.
                if (jama.Rate > 100)
                {
                    await DisplayAlert(FunctionLib.Getfromresx("Information"), FunctionLib.Getfromresx("OverRate"), "Ok");
                    jama.Rate = 0;
                    IsBusy = false;
                    return;
                }

                var request = WebRequest.Create(@"https://api.cooperative.example/api/DMem/SetAnamat?AFrcdxx=" + App.Frcd02xx.ToString() + "&Amountxx=" + jama.Amount.ToString() + "&Ratexx=" + jama.Rate.ToString());

                request.ContentType = "application /json";
                request.Method = "GET";

                using (HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse)
                {
                    // A non-OK status is only logged and reading goes on. HttpWebRequest usually
                    // throws WebException for error statuses, which the catch below handles.
                    if (response.StatusCode != HttpStatusCode.OK)
                        System.Console.Out.WriteLine(
                        "Error fetching data. Server returned status code: {0}", response.StatusDescription);
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        var content = reader.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(content))
                        {
                            System.Console.Out.WriteLine("Response contained empty body...");
                            IsBusy = false;
                            return;
                        }
                        else
                        {
                            // The body must be a JSON string literal, and its text is compared
                            // below.
                            var reply = JsonConvert.DeserializeObject<string>(content);
                            if (reply == "Register Sucessfuly")
                            {
                                await DisplayAlert("Infromation!", reply, "OK");
                                IsBusy = false;
                                return;
                            }
                            else if (reply == "Server Not Connected")
                            {
                                await DisplayAlert("Information!", reply, "OK");
                                IsBusy = false;
                            }
                            else
                            {
                                await DisplayAlert("Information!", reply, "OK");
                                IsBusy = false;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including network or deserialization errors, shows the full
                // exception text.
                await DisplayAlert("Information!", ex.ToString(), "OK");
                System.Console.Out.WriteLine(
                "Error fetching data. Server returned status code: {0}", ex);
            }
            // Reached after the catch and after the branches that do not return, so the guard is
            // released.
            IsBusy= false;   
        }
    }

}
