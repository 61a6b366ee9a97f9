/*
 * Shows a member list page only while a remote check reports the option open, and otherwise
 * returns to MainPageTorlerix. The constructor sets App.JamaOpen and starts CheckForOpen. That
 * method makes a blocking GET, reads the body as a JSON string, and sets App.JamaOpen to 1 for
 * "Open" or 0 for any other result, replacing the main page on the closed paths. App.JamaOpen is
 * the shared flag the constructor reads right after that call. Once shown, OnAppearing fills the
 * list through the view model, and each row's button opens JamaAmtRatePage for that row's item.
 */
using ZenleRio.Models;
using ZenleRio.ViewModels;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;

using Xamarin.Forms;

namespace ZenleRio.Views
{
    public partial class JamaMateFrcd : ContentPage
    {
        MemberViewModel viewModel;

        public JamaMateFrcd()
        {
            InitializeComponent();
            App.countSeconds = App.countReset;
            App.JamaOpen = 1;

            CheckForOpen();
            // CheckForOpen is not awaited. This check sees only what it set before its first
            // await: the "Open" and empty-body replies, or an early return on IsBusy that leaves
            // the 1 from above. The closed replies go back to the main page after their alert.
            if (App.JamaOpen == 0)
            {


                Application.Current.MainPage = new MainPageTorlerix();
            }
            else
            {

                // The view model is kept in a field as well as bound, because OnAppearing reads
                // its items and load command.
                BindingContext = viewModel = new MemberViewModel();

            }
        }
        private async void CheckForOpen()
        {
            try
            {
                try
                {
                    // IsBusy keeps a second check from starting while one is running; returning
                    // here leaves App.JamaOpen as the caller set it.
                    if (IsBusy)
                        return;

                    IsBusy = true;

                    WebRequest req = WebRequest.Create("https://api.zenlerio.example/api/DMem/GetAnamatOpCl?OPclFrcdxx=check");
                    req.ContentType = "application /json";
                    req.Method = "GET";
                    using (HttpWebResponse response = req.GetResponse() as HttpWebResponse)
                    {
                        // A non-OK status is only logged; the body is still read and judged below.
                        if (response.StatusCode != HttpStatusCode.OK)
                            Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            var content = reader.ReadToEnd();
                            if (string.IsNullOrWhiteSpace(content))
                            {
                                Console.Out.WriteLine("Response contained empty body...");
                                IsBusy = false;
                                App.JamaOpen = 0;
                                return;
                            }
                            else
                            {
                                // The body is expected to be a JSON string literal, so a reply of
                                // "Open" in quotes becomes the plain text Open that is compared
                                // below.
                                var opcl = JsonConvert.DeserializeObject<string>(content);

                                if (opcl == "Open")
                                {
                                    IsBusy = false;
                                    App.JamaOpen = 1;
                                    return;
                                }
                                else if (opcl == ("Server Not Connected"))
                                {
                                    await DisplayAlert("Information!", opcl, "OK");
                                    IsBusy = false;
                                    App.JamaOpen = 0;
                                    Application.Current.MainPage = new MainPageTorlerix();
                                    return;
                                }
                                else if (opcl == ("This Option Not Open Now"))
                                {
                                    await DisplayAlert("Information!", opcl, "OK");
                                    IsBusy = false;
                                    App.JamaOpen = 0;
                                    Application.Current.MainPage = new MainPageTorlerix();
                                    return;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    await DisplayAlert("Information!", e.ToString(), "OK");
                    Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", e);
                }
                // Reached for any reply other than the three handled strings and after a caught
                // exception, so an unknown answer is treated the same as closed.
                IsBusy = false;
                App.JamaOpen = 0;
                Application.Current.MainPage = new MainPageTorlerix();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Setting SelectedItem to null below raises this handler again with a null item, and
            // this check returns on that call.
            if (!(args.SelectedItem is MItem user))
                return;

            // Deselect Item
            FrcdView.SelectedItem = null;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();



            // Items load only when the list is empty, so coming back to the page keeps the list
            // already fetched.
            if (viewModel.MItems.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);



            Title = FunctionLib.Getfromresx("Jama");
        }
        async void OnWeightCheck(object sender, EventArgs e)
        {
            // The button's CommandParameter is expected to be the MItem of its row; its frcd value
            // is passed to the next page.
            MItem itemSelected = (sender as Button).CommandParameter as MItem;
            await Navigation.PushAsync(new JamaAmtRatePage(itemSelected.frcd));
        }
    }
}
