/*
 * Binds the page to a NewRopanViewModel built from the constructor's number, and runs its load
 * command on appearing whenever its item list is empty.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using System.Net.Http;

using System.Timers;
using Plugin.Connectivity;

using Xamarin.Essentials;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewRopanPage : ContentPage
    {
        private NewRopanViewModel viewModel;

        public NewRopanPage(long frcdxx)
        {
            InitializeComponent();

            // Each new page sets App.countSeconds back to App.countReset.
            App.countSeconds = App.countReset;

            BindingContext = viewModel = new NewRopanViewModel(frcdxx);
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Once items are loaded, showing the page again does not reload them.
            if (viewModel.NRItems.Count == 0)
            {
                viewModel.LoadItemsCommand.Execute(null);
            }
        }
    }
}
