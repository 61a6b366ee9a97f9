/*
 * Gives view models change notification, a load runner guarded by a busy flag, and a JSON GET
 * helper. Each property setter stores its value before raising PropertyChanged, so handlers read
 * the new value. Load uses IsBusy both as its guard and as state that views can bind to. Get is
 * static and synchronous, so a load action can call it directly.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace ZenleRio.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; OnPropertyChanged(); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass no argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs a load as WeightListViewModel does: a reload that arrives while one runs is dropped, and an
        /// error is only logged.
        /// </summary>
        protected void Load(Action load)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                load();
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
            }
            // Load catches every exception, so this reset runs even when load throws, and a later
            // Load is not blocked.
            IsBusy = false;
        }

        /// <summary>
        /// A synchronous GET of the web API, its JSON reply read as T; default when the body is empty.
        /// </summary>
        protected static T Get<T>(string url)
        {
            var request = WebRequest.Create(url);
            request.ContentType = "application/json";
            request.Method = "GET";
            using (var response = request.GetResponse() as HttpWebResponse)
            {
                // A status other than OK is only logged. The body is still read and deserialized.
                if (response.StatusCode != HttpStatusCode.OK)
                    Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var content = reader.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(content))
                        Console.Out.WriteLine("Response contained empty body...");
                    return JsonConvert.DeserializeObject<T>(content);
                }
            }
        }
    }
}
