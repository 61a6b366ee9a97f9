/*
 * Defines the Xamarin.Forms application object. Its constructor loads the XAML markup and shows
 * StartPage as the first screen. Its static fields and properties act as shared state that any
 * page can read or write. The lifecycle overrides are empty, so nothing is saved or restored when
 * the app starts, sleeps or resumes.
 */
using ZenleRio.Services;
using ZenleRio.Views;
using System.Xml.Serialization;
using Xamarin.Forms;

using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using Plugin.Connectivity;

namespace ZenleRio
{
    public partial class App : Application
    {

        public App()
        {
            InitializeComponent();
            // InitializeComponent must run first so that resources declared in App.xaml exist
            // before StartPage is built.
            MainPage = new StartPage();
        }
        /// <summary>
        /// Because these members are static, the process holds one copy shared by every page, and
        /// it resets on each launch.
        /// </summary>
        public static string Mobilexx { get; set; }

        /// <summary>
        /// countReset starts at 120, while countSeconds starts at the default of 0 until it is
        /// assigned.
        /// </summary>
        public static int countReset = 120;
        public static int countSeconds;

        /// <summary>
        /// Defaults to "EN" until it is assigned.
        /// </summary>
        public static string CurrentLanguage = "EN";

        public static int Frcd01xx { get; set; }

        public static long Frcd02xx { get; set; }

        public static string DeviceID01 { get; set; }

        public static string Model01 { get; set; }

        public static string Ver01 { get; set; }

        public static double VerChk01 { get; set; }

        public static string Manufacture01 { get; set; }

        public static string Platform01 { get; set; }

        public static string Pin01 { get; set; }

        public static string NewCode { get; set; }

        public static string News01 { get; set; }

        public static double Aver01 { get; set; }

        public static double Todayxx { get; set; }

        public static double Uptodatexx { get; set; }

        public static double Yesterdayxx { get; set; }

        public static double Cropdayxx { get; set; }


        public static int JamaOpen { get; set; }



        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps

        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
