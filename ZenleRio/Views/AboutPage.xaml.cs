using System;
using System.ComponentModel;
using System.Windows.Input;

using Xamarin.Forms;

namespace ZenleRio.Views
{
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            // Resets the shared App.countSeconds to 300 each time this page is constructed.
            App.countSeconds = 300;
        }

        /// <summary>
        /// Each read returns a new Command; executing it with a null or relative URL string makes
        /// new Uri throw.
        /// </summary>
        [Obsolete]
        public ICommand ClickCommand => new Command<string>((url) => Device.OpenUri(new Uri(url)));
    }
}
