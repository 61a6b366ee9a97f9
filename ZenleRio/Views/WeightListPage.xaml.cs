/*
 * Shows a list of weight items for the block passed in, through a view model built from the
 * constructor arguments. On appearing it loads the items if none are loaded yet, then shows the
 * total weight and count.
 */
using ZenleRio.Models;
using ZenleRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WeightListPage : ContentPage
    {

        WeightListViewModel viewModel;

        public WeightListPage(string Bvicdxx, string Blockxx, int Blockaxx)
        {
            InitializeComponent();
            // Resets the shared App.countSeconds to App.countReset each time this page is built.
            App.countSeconds = App.countReset;
            BindingContext = viewModel = new WeightListViewModel(Bvicdxx, Blockxx, Blockaxx);

        }

        public WeightListPage(string bvicd, string block1, int blocka, object totalWeight01)
        {
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (!(args.SelectedItem is PItem item))
                return;
            // Clears the highlight. The event this raises carries a null item, so it stops at the
            // check above.
            _WeightlistView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only when the list is empty, so coming back to the page keeps the existing
            // items.
            if (viewModel.PItems.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);

            // Prints three decimals, so a total of 12.5 shows as "12.500".
            lblName.Text = viewModel.Weight01.ToString("0.000");
            LblNos.Text = viewModel.Nos01.ToString("0");
        }

    }
}
