/*
 * Builds the side menu page. The constructor fills a list of localized menu entries and binds it
 * to ListViewMenu with the first entry preselected. Each selection's numeric id is passed to the
 * MainPageTorlerix shown as the application's main page. The constructor also starts SetLanguage
 * without awaiting it. SetLanguage sends a blocking GET keyed by App.DeviceID01 and acts on the
 * JSON string reply: it opens registration, shows a server notice, or stores the reply in
 * App.CurrentLanguage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Http;
using ZenleRio.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Views
{
    [DesignTimeVisible(false)]
    public partial class MenuPage : ContentPage
    {
        private List<HomeMenuItem> menuItems;
        MainPageTorlerix RootPage { get => Application.Current.MainPage as MainPageTorlerix; }
        public MenuPage()
        {
            InitializeComponent();
            // The request inside SetLanguage is synchronous, so on a language reply
            // App.CurrentLanguage is set before the titles below are looked up. On the other
            // replies the constructor resumes at SetLanguage's first await.
            SetLanguage();
            menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem {Id = MenuItemType.MainPage, Title=FunctionLib.Getfromresx("MainPage")},
                new HomeMenuItem {Id = MenuItemType.JamaRakamPage, Title=FunctionLib.Getfromresx("Jama")},
                new HomeMenuItem {Id = MenuItemType.NoticeBoad, Title=FunctionLib.Getfromresx("NoticeBoad")},
                new HomeMenuItem {Id = MenuItemType.AddOtherMember, Title=FunctionLib.Getfromresx("AddOtherMember")},
                new HomeMenuItem {Id = MenuItemType.Settings, Title=FunctionLib.Getfromresx("Settings")},
                new HomeMenuItem {Id = MenuItemType.About, Title=FunctionLib.Getfromresx("About")},
                new HomeMenuItem {Id = MenuItemType.Exit, Title=FunctionLib.Getfromresx("Exit") }
            };

            ListViewMenu.ItemsSource = menuItems;

            // The selection is set before the handler is attached, so it triggers no navigation.
            ListViewMenu.SelectedItem = menuItems[0];
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // Returns early when the selection is cleared and the event reports a null item.
                if (e.SelectedItem == null)
                    return;

                // The MenuItemType value is passed as its underlying int.
                var id = (int)((HomeMenuItem)e.SelectedItem).Id;
                await RootPage.NavigateFromMenu(id);
            };
        }

        private async void SetLanguage()
        {
            try
            {
                // A call made while IsBusy is set returns at once.
                if (IsBusy)
                    return;
                IsBusy = true;
                WebRequest request = WebRequest.Create("https://api.coop-portal.example/api/dmem/GetLanguage?GMobilexx=" + App.DeviceID01);
                request.ContentType = "application/json";
                request.Method = "GET";

                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    // A non-OK status is only logged, and the body is still read.
                    if (response.StatusCode != HttpStatusCode.OK)
                        Console.Out.WriteLine(
                            "Error fetching data. Server returned status code: {0}", response.StatusDescription);

                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        var content = reader.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(content))
                        {
                            Console.Out.WriteLine("Response contained empty body...");
                        }
                        else
                        {
                            // The body must be a JSON string literal, for example a quoted
                            // Unregister, which deserializes to the bare word compared below.
                            var reply = JsonConvert.DeserializeObject<string>(content);
                            if (reply == "Unregister")
                            {
                                await Navigation.PushModalAsync(new NavigationPage(new RegisterPageNew()));
                            }
                            else if(reply== "Server Not Connected")
                            {
                                await DisplayAlert("Information!", reply, "OK");
                            }
                            else
                            {
                                // Any reply other than the two fixed strings is taken as the
                                // language. This path returns early, so it clears IsBusy itself.
                                App.CurrentLanguage = reply;
                                IsBusy = false;
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any thrown error shows its full text and is logged, then control falls through
                // to clear IsBusy.
                await DisplayAlert("Information!",ex.ToString(), "OK");
                Console.Out.WriteLine(
                        "Error fetching data. Server returned status code: {0}", ex);
            }
                // Reached after the empty-body, unregistered, server-notice and exception paths.
                IsBusy = false;
        }
    }
}
