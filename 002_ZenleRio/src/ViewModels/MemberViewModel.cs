using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using ZenleRio.Models;

namespace ZenleRio.ViewModels
{
    public class MemberViewModel : BaseViewModel
    {
        public ObservableCollection<MItem> MItems { get; set; }
        public Command LoadItemsCommand { get; set; }

        public MemberViewModel()
        {
            Title = FunctionLib.Getfromresx("Welcome");
            MItems = new ObservableCollection<MItem>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        async Task ExecuteLoadItemsCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                var content = GetContent(@"http://api.factory.example/api/Mem/GetMember?Devicexx=" + App.DeviceID01);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    var items = JsonConvert.DeserializeObject<MemberList>(content);
                    MItems.Clear();
                    foreach (var item in items.Table)
                        MItems.Add(item);
                }
                content = GetContent(@"http://api.factory.example/api/Mem/GetWeightReport?Devicexx=" + App.DeviceID01);
                if (!string.IsNullOrWhiteSpace(content))
                {
                    foreach (var report in JsonConvert.DeserializeObject<WeightReport>(content).Table)
                    {
                        App.Todayxx = report.Today;
                        App.Yesterdayxx = report.Yesterday;
                        App.Uptodatexx = report.Uptodate;
                        App.Cropdayxx = report.CropDay;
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
