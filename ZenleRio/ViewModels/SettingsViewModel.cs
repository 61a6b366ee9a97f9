/*
 * Offers a language choice, with EN and GU listed, and applies it. Setting SelectedLanguage writes
 * App.CurrentLanguage and broadcasts a CultureChangedMessage so that subscribers can switch
 * culture.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace ZenleRio.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private string _SelectedLanguage;
        public string SelectedLanguage
        {
            get { return _SelectedLanguage; }
            set
            {
                _SelectedLanguage = value;
                SetLanguage();
            }
        }

        public List<string> Languages { get; set; } = new List<string> { "EN", "GU" };

        public SettingsViewModel()
        {
            // Writes the field directly so that building the view model does not send a language
            // change message.
            _SelectedLanguage = App.CurrentLanguage;
        }

        private void SetLanguage()
        {
            App.CurrentLanguage = SelectedLanguage;
            // The message is sent with an empty message name, so only subscribers registered for
            // that same name and types receive it.
            MessagingCenter.Send<object, CultureChangedMessage>(this, string.Empty, new CultureChangedMessage(SelectedLanguage));
            var md = (MasterDetailPage)Application.Current.MainPage;
        }
    }
}
