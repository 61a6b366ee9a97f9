/*
 * Fetches the net weights recorded for one block from a web API, fills a bindable list with the
 * returned rows and keeps a running total of weight and row count. The load command calls an async
 * loader that guards with IsBusy, resets both totals, clears the list, then adds each row while
 * feeding its weight and a count of one into accumulating setters.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZenleRio.ViewModels;
using ZenleRio.Models;
using Newtonsoft.Json;
using System.IO;

namespace ZenleRio.Views
{
    public class WeightListViewModel : BaseViewModel
    {
        public double Weight01 { get; set; }
        public double Nos01 { get; set; }
        /// <summary>
        /// Setting this adds the value to the current total instead of replacing it, rounded to
        /// three decimals; a total of 2.5 set with 1.25 becomes 3.75.
        /// </summary>
        public double Weight1
        {
            get { return Weight01; }
            set
            {
                Weight01 = Math.Round(Weight1 + value, 3);
            }
        }
        /// <summary>
        /// Accumulates the same way as Weight1, so each row counted adds one.
        /// </summary>
        public double Nos1
        {
            get { return Nos01; }
            set
            {
                Nos01 = Math.Round(Nos1 + value, 3);
            }
        }
        public ObservableCollection<PItem> PItems { get; set; }
        public Command LoadItemsCommand { get; set; }

        public WeightListViewModel(string Bvicdxx, string Blockxx, int Blockaxx)
        {
            Title = FunctionLib.Getfromresx("Blockno");
            Title = Title + Bvicdxx + "/" + Blockaxx;

            PItems = new ObservableCollection<PItem>();
            // The lambda captures the constructor arguments, so every run of the command queries
            // the same block.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(Bvicdxx, Blockaxx));
        }

        async Task ExecuteLoadItemsCommand(string Bvicdxx, int Blockaxx)
        {
            // Returns at once while a load is still running, so overlapping executions of the
            // command cannot interleave their list updates.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                var request = WebRequest.Create(@"https://api.factory.example/api/Mem/GetWeightbyBlock?Bvicdxx=" + Bvicdxx + "&Blockaxx=" + Blockaxx);
                request.ContentType = "application/json";
                request.Method = "GET";

                using (var response = request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);

                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        var content = reader.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(content))
                        {
                            Console.Out.WriteLine("Response contained empty body...");
                        }
                        else
                        {
                            // Totals must be zeroed before rows arrive because the setters add to
                            // the previous value; without this a reload would double them.
                            Weight01 = 0;
                            Nos01 = 0;
                            var items = JsonConvert.DeserializeObject<PavatiWeight>(content);
                            PItems.Clear();
                            foreach (var item in items.Table)
                            {
                                PItems.Add(item);
                                Weight1 = item.Nettwt;
                                Nos1 = 1;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged here, and IsBusy is still reset below.
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
            }

            // Reached after both success and a caught error, so the command can run again.
            IsBusy = false;
        }
    }
}
