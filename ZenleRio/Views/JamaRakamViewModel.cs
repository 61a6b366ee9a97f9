/*
 * Fetches the Jama rows for one Frcdxx into Jamas on each LoadItemsCommand run; the title joins
 * the localized Jama text and that Frcdxx.
 */
using System.Collections.ObjectModel;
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
            LoadItemsCommand = new Command(() => Load(() =>
            {
                // This request goes to a different host than the other view models' requests.
                var items = Get<JamaAmt>(@"https://api.cooperative.example/api/DMem/GetAnamat?AFrcdxx=" + Frcdxx);
                Jamas.Clear();
                // A null response or Table leaves Jamas empty.
                foreach (var item in items?.Table ?? new Jama[0])
                    Jamas.Add(item);
            }));
        }
    }
}
