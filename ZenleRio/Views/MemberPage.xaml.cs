/*
 * Shows a member list and a one-second session countdown that ends the process when it reaches
 * zero. The constructor resets the shared countdown in App to App.countReset, starts the timer,
 * warns on old Android versions and binds a MemberViewModel. Each time the page appears, it loads
 * items if the list is empty and fills the day totals from App fields. Member buttons open other
 * pages with the member's frcd, and Back asks before exiting.
 */
using System;
using ZenleRio.Models;
using ZenleRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberPage : ContentPage
    {
        MemberViewModel viewModel;
        public MemberPage()
        {
            // The first tick comes one second later, so CountLabel already exists after
            // InitializeComponent.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                 App.countSeconds--;
                CountLabel.Text = App.countSeconds.ToString();

                // The timer keeps running while the count is nonzero, so it stops only at exactly
                // zero: with a reset of 3, the label shows 2, 1, 0 and then stops.
                return Convert.ToBoolean(App.countSeconds);
            });


            InitializeComponent();

            App.countSeconds--;
            App.countSeconds = App.countReset;
            App.JamaOpen = 0;
            checkVersionAsync();
            App.NewCode = "Add";

            BindingContext = viewModel = new MemberViewModel();
            this.Today.IsVisible = false;
            this.Uptodate.IsVisible = false;

        }


      

        async void checkVersionAsync()
        {
          
                // Warns below the minimum Android version 9: 8.1 or 7.0 warns, 9.0 does not.
                if (Device.OS == TargetPlatform.Android && Plugin.DeviceInfo.CrossDeviceInfo.Current.VersionNumber.Major < 9)
                {
                    await DisplayAlert("Version Error!", "Your Device Version is Incompatible, Minimum Required Version is 9", "OK");
                }
            
        }


        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // Clearing the selection below fires this handler again with null, and this check
            // returns at once for that call.
            if (!(args.SelectedItem is Models.MItem item))
                return;

            // Manually deselect item.
             MainMemView.SelectedItem = null;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModel.MItems.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);

            Title = FunctionLib.Getfromresx("Welcome");
            this.Today.IsVisible = true;
            this.Uptodate.IsVisible = true;
            Today.Text = App.Todayxx.ToString();
            Uptodate.Text = App.Uptodatexx.ToString();
            Yesterday.Text = App.Yesterdayxx.ToString();
            Crop.Text= App.Cropdayxx.ToString();
        }

        async void OnWeightCheck(object sender, EventArgs e)
        {
            var member = (sender as Button).CommandParameter as MItem;

            await Navigation.PushAsync(new BlockWetPage(member.frcd));
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true blocks the default Back navigation, and the alert is shown later on
            // the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await this.DisplayAlert(FunctionLib.Getfromresx("AlertMsg"), FunctionLib.Getfromresx("ExitMsg"), FunctionLib.Getfromresx("MsgYes"), FunctionLib.Getfromresx("MsgNo")))
                    FunctionLib.KillProcess(System.Diagnostics.Process.GetCurrentProcess().Id);
            });
            return true;
        }

        async void BtnNewRopan(object sender, EventArgs e)
        {
            var member = (sender as Button).CommandParameter as MItem;

            await Navigation.PushAsync(new NewRopanPage(member.frcd));
        }

        async void Counter_Set(object sender, TextChangedEventArgs e)
        {
            // This reacts only when the label text parses to zero, which is the final tick of the
            // countdown.
            if (Convert.ToDouble(CountLabel.Text)==0){
                await DisplayAlert("", "Session Time-Out...!", "Ok");
                FunctionLib.KillProcess(System.Diagnostics.Process.GetCurrentProcess().Id);
            }
        }

    }
}
