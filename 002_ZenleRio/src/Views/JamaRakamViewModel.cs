using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using ZenleRio.Models;
using ZenleRio.ViewModels;

namespace ZenleRio.Views
{
    public class JamaRakamViewModel : BaseViewModel
    {
        public ObservableCollection<Jama> Jamas { get; set; }
        public Command LoadItemsCommand { get; set; }

        public JamaRakamViewModel(long Frcdxx)
        {
            Title = FunctionLib.Getfromresx("Jama") + " " + Frcdxx;
            Jamas = new ObservableCollection<Jama>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(Frcdxx));
        }

        async Task ExecuteLoadItemsCommand(long Frcdxx)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                var content = GetContent(@"http://api.cooperative.example/api/DMem/GetAnamat?AFrcdxx=" + Frcdxx);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    var items = JsonConvert.DeserializeObject<JamaAmt>(content);
                    Jamas.Clear();
                    foreach (var item in items.Table)
                        Jamas.Add(item);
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
