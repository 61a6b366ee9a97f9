/*
 * Asks for exit confirmation every time the page appears, ending the current process on yes and
 * swapping the app's root page to MainPageTorlerix on no.
 */
using ZenleRio.Models;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExitPage : ContentPage
    {
        public ExitPage()
        {
            InitializeComponent();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Queued on the main thread because the alert must run on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(FunctionLib.Getfromresx("AlertMsg"), FunctionLib.Getfromresx("ExitMsg"), FunctionLib.Getfromresx("MsgYes"), FunctionLib.Getfromresx("MsgNo")))
                {
                    FunctionLib.KillProcess(Process.GetCurrentProcess().Id);
                }
                else
                {
                    // Replacing the root page removes this page, so the prompt does not repeat.
                    App.Current.MainPage = new MainPageTorlerix();
                }
            });
        }
    }
}
