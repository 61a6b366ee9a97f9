/*
 * Main page with a flyout menu: NavigateFromMenu turns a menu id into a new page, shows it as the
 * Detail inside a NavigationPage and closes the flyout.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenleRio.Models;

namespace ZenleRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class MainPageTorlerix : MasterDetailPage
    {
        public MainPageTorlerix()
        {
            InitializeComponent();
            // Popover lays the flyout over the Detail rather than beside it.
            MasterBehavior = MasterBehavior.Popover;
        }

        /// <summary>
        /// Opens the page of a menu entry as the new Detail and closes the flyout.
        /// </summary>
        public Task NavigateFromMenu(int id)
        {
            Page page;
            switch ((MenuItemType)id)
            {
                case MenuItemType.JamaRakamPage: page = new JamaMateFrcd(); break;
                case MenuItemType.NoticeBoad: page = new HomePage(); break;
                case MenuItemType.AddOtherMember: page = new CheckWeightpage(); break;
                case MenuItemType.Settings: page = new SettingsPage(); break;
                case MenuItemType.About: page = new AboutPage(); break;
                case MenuItemType.Exit: page = new ExitPage(); break;
                // Any other id, including an int outside MenuItemType, opens MemberPage.
                default: page = new MemberPage(); break;
            }
            // A new NavigationPage each time drops pages pushed on the previous Detail.
            Detail = new NavigationPage(page);
            IsPresented = false;
            return Task.CompletedTask;
        }
    }
}
