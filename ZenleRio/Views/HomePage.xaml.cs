/*
 * Code-behind for a content page whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using System.Net.Http;

using ZenleRio.Models;
using ZenleRio.Services;


namespace ZenleRio.Views
{
	public partial class HomePage : ContentPage
    {

        public HomePage ()
		{
			InitializeComponent ();
		}

    }


}
