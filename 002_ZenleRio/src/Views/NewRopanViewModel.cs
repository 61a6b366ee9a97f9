using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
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
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(Frcdxx));
        }

        async Task ExecuteLoadItemsCommand(long Frcdxx)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                var content = GetContent(@"http://api.factory.example/api/Mem/GetNewRopan?Frcdxx=" + Frcdxx);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    var items = JsonConvert.DeserializeObject<NRopan>(content);
                    NRItems.Clear();
                    foreach (var item in items.Table)
                        NRItems.Add(item);
                }
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
            }
            IsBusy = false;
        }
    }
}
