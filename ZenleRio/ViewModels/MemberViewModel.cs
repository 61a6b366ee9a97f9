/*
 * Lists the members linked to App.DeviceID01 and copies that device's weight report into App's
 * static fields; each LoadItemsCommand run makes both requests, members first.
 */
using System.Collections.ObjectModel;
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
            LoadItemsCommand = new Command(() => Load(() =>
            {
                var items = Get<MemberList>(@"https://api.factory.example/api/Mem/GetMember?Devicexx=" + App.DeviceID01);
                // The rows are cleared only after the request returns, so the old rows remain
                // while it runs.
                MItems.Clear();
                // A null response or Table leaves MItems empty.
                foreach (var item in items?.Table ?? new MItem[0])
                    MItems.Add(item);
                var report = Get<WeightReport>(@"https://api.factory.example/api/Mem/GetWeightReport?Devicexx=" + App.DeviceID01);
                // Each report row overwrites the App fields, so the last row wins; with no rows
                // the old values stay.
                foreach (var row in report?.Table ?? new WReport[0])
                {
                    App.Todayxx = row.Today;
                    App.Yesterdayxx = row.Yesterday;
                    App.Uptodatexx = row.Uptodate;
                    App.Cropdayxx = row.CropDay;
                }
            }));
        }
    }
}
