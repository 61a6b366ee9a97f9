/*
 * Shows the list of RBItem rows for the given id, loading it on first appearance and showing a
 * weight in a label. Selecting a row or tapping its button opens a WeightListPage for that item.
 */
using ZenleRio.Models;
using ZenleRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlockWetPage : ContentPage
    {
        BlockWetViewModel viewModel;

        public BlockWetPage(long Frcdxx)
        {
            InitializeComponent();

            // Each new page sets the shared App counter back to its reset value.
            App.countSeconds = App.countReset;

            BindingContext = viewModel = new BlockWetViewModel(Frcdxx);
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            RBItem item = args.SelectedItem as RBItem;

            // Clearing SelectedItem below raises this event again with null, and this return stops
            // a second navigation.
            if (item == null) return;

            await Navigation.PushAsync(new WeightListPage(item.Bvicd, item.Block1, item.Blocka));

            BlockWetView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only while the list is empty, so coming back from WeightListPage keeps the
            // rows already loaded.
            if (viewModel.RBItems.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);

            // Shows three decimals, so 2.5 displays as "2.500".
            lblName.Text = viewModel.BWeight01.ToString("0.000");
        }

        async void OnWeightCheck(object sender, EventArgs e) 
        {
            RBItem item = (sender as Button).CommandParameter as RBItem;

            await Navigation.PushAsync(new WeightListPage(item.Bvicd, item.Block1, item.Blocka));
        }
    }
}
