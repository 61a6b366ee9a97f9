/*
 * Fills NRItems with the NewRopan rows of the Frcdxx given to the constructor, replacing earlier
 * rows on each run of LoadItemsCommand.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using ZenleRio.Models;
using ZenleRio.ViewModels;

namespace ZenleRio.Views
{
    public class NewRopanViewModel : BaseViewModel
    {
        public ObservableCollection<NewRopan> NRItems { get; set; }
        public Command LoadItemsCommand { get; set; }

        public NewRopanViewModel(long Frcdxx)
        {
            NRItems = new ObservableCollection<NewRopan>();
            LoadItemsCommand = new Command(() => Load(() =>
            {
                var items = Get<NRopan>(@"https://api.factory.example/api/Mem/GetNewRopan?Frcdxx=" + Frcdxx);
                NRItems.Clear();
                // A null response or Table leaves NRItems empty.
                foreach (var item in items?.Table ?? new NewRopan[0])
                    NRItems.Add(item);
            }));
        }
    }
}
