/*
 * Loads the blocks of the member whose Frcdxx the constructor gets: each run of LoadItemsCommand
 * refills RBItems and recomputes BWeight01 from them.
 */
using System;
using System.Collections.ObjectModel;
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
            LoadItemsCommand = new Command(() => Load(() =>
            {
                var items = Get<RBlockWeight>(@"https://api.factory.example/api/Mem/GetBlockWeight?Frcdxx=" + Frcdxx);
                RBItems.Clear();
                BWeight01 = 0;
                // A null response or Table leaves the list empty and the total 0.
                foreach (var item in items?.Table ?? new RBItem[0])
                {
                    RBItems.Add(item);
                    // Rounding at each step keeps three decimals: 0.1 + 0.2 gives 0.3, not
                    // 0.30000000000000004.
                    BWeight01 = Math.Round(BWeight01 + item.Weight, 3);
                }
            }));
        }
    }
}
