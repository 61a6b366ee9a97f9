using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using ZenleRio.Models;

namespace ZenleRio.ViewModels
{
    public class BlockWetViewModel : BaseViewModel
    {
        /// <summary>
        /// Total weight of the member's blocks, shown in the page's footer.
        /// </summary>
        public double BWeight01 { get; set; }
        public ObservableCollection<RBItem> RBItems { get; set; }
        public Command LoadItemsCommand { get; set; }

        public BlockWetViewModel(long Frcdxx)
        {
            RBItems = new ObservableCollection<RBItem>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(Frcdxx));
        }

        async Task ExecuteLoadItemsCommand(long Frcdxx)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                var content = GetContent(@"http://api.factory.example/api/Mem/GetBlockWeight?Frcdxx=" + Frcdxx);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    var items = JsonConvert.DeserializeObject<RBlockWeight>(content);
                    RBItems.Clear();
                    BWeight01 = 0;
                    foreach (var item in items.Table)
                    {
                        RBItems.Add(item);
                        BWeight01 = Math.Round(BWeight01 + item.Weight, 3);
                    }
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
