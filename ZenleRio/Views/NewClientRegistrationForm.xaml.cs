/*
 * Sends the new client's details to a remote endpoint and reports the outcome. SaveBtn serializes
 * six text fields to JSON and POSTs them synchronously. It reads the reply body as a JSON string
 * and compares it with a fixed success text. Either reply shows an alert and then ends the current
 * process through FunctionLib.KillProcess. An empty body or a thrown error leaves the page open.
 */
using System;
using Xamarin.Forms;
using ZenleRio.Models;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using System.Net;
using Plugin.Connectivity;
using System.Diagnostics;


namespace ZenleRio.Views
{
    public partial class NewClientRegistrationForm : ContentPage
    {

        public NewClientRegistrationForm()
        {

            InitializeComponent();
        }
        private async void SaveBtn(object sender, EventArgs e)
        {

            try
            {
                try
                {
                    // A null Text becomes an empty string, so all six keys are always sent with
                    // string values.
                    var json = JsonConvert.SerializeObject(new
                    {
                        Name = EnterName.Text ?? "",
                        ComName = CompanyName.Text ?? "",
                        Email = Email.Text ?? "",
                        Phoneno = Phone.Text ?? "",
                        Product = Product.Text ?? "",
                        Remark = Remark.Text ?? ""
                    });
                    var json1Byte = System.Text.Encoding.UTF8.GetBytes(json);

                    var request = WebRequest.Create("https://api.millportal.example/api/Sup/PostSup?Entryxx=0");
                    request.ContentType = "application/json";
                    request.Method = "POST";
                    // ContentLength counts UTF-8 bytes, not characters; "é" counts as 2, so the
                    // header matches what is written.
                    request.ContentLength = json1Byte.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(json1Byte, 0, json1Byte.Length);
                        stream.Close();
                    }
                    using (var response = request.GetResponse() as HttpWebResponse)
                    {
                        // A status other than 200 that GetResponse does not throw on, such as 201,
                        // is only logged, and the body is still read.
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", response.StatusDescription);
                        }
                        using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                        {
                            //parse into string    
                            var content = reader.ReadToEnd();
                            if (string.IsNullOrWhiteSpace(content))
                            {
                                Console.Out.WriteLine("Response contained empty body...");
                                // An empty or whitespace body returns with no alert, so the user
                                // gets no feedback.
                                return;
                            }
                            else
                            {
                                // The body must be a JSON string literal; a JSON object body
                                // throws here and is handled by the inner catch.
                                var reply = JsonConvert.DeserializeObject<string>(content);
                                if (reply == "Insert Sucessfuly")
                                {
                                    await DisplayAlert(FunctionLib.Getfromresx("Information"), "Record Submited", FunctionLib.Getfromresx("MsgOk"));
                                    // The await completes only once the alert is dismissed, so the
                                    // process ends after the user taps OK.
                                    FunctionLib.KillProcess(Process.GetCurrentProcess().Id);
                                    return;
                                }
                                else
                                {
                                    await DisplayAlert("Information!", "Entry not saved...", "OK");
                                    FunctionLib.KillProcess(Process.GetCurrentProcess().Id);
                                    return;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including error statuses thrown by GetResponse, is shown and
                    // logged. The page stays open.
                    await DisplayAlert("Information!", "Entry not saved...", "OK");
                    Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                    return;
                }
            }
            catch (Exception ex)
            {
                // The inner catch handles every exception from its try, so this runs only when the
                // inner catch itself throws, for example from DisplayAlert.
                Console.Out.WriteLine("Error fetching data. Server returned status code: {0}", ex);
                throw;
            }
        }
    }
}
