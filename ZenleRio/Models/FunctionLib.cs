/*
 * Looks up localized text in the AppResources resource set using the culture named by
 * App.CurrentLanguage, from code through Getfromresx and from XAML through TranslateExtension.
 * Both read the same resource name from the assembly that holds TranslateExtension. Getfromresx
 * builds a new ResourceManager on each call, while the extension shares one that is created on
 * first use. The file also ends a process by id and holds the menu item model, its enum of menu
 * targets and a single shared settings object.
 */
using ZenleRio;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Resources;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenleRio.Models
{
    public static class FunctionLib
    {
        /// <summary>
        /// Returns null when the key has no entry, because GetString returns null for a missing
        /// resource; TranslateExtension returns the key instead.
        /// </summary>
        public static string Getfromresx(string Textxx)
        {
            var resmgr = new Lazy<ResourceManager>(() =>
                                 new ResourceManager("ZenleRio.Resources.AppResources",
                                     typeof(TranslateExtension).GetTypeInfo().Assembly));

            // A culture name the platform does not recognize makes this constructor throw, so the
            // lookup never runs.
            var ci = new CultureInfo(App.CurrentLanguage);

            return resmgr.Value.GetString(Textxx, ci);
        }

        /// <summary>
        /// Walks every running process and kills the first whose Id equals pid. It returns an empty
        /// string whether or not a match was found.
        /// </summary>
        public static String KillProcess(Int32 pid)
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.Id == pid)
                {
                    process.Kill();
                    // Process ids are unique among running processes, so the scan stops after the
                    // first kill.
                    break;
                }
            }
            return "";
        }

    }


    #region NavMenuExtension

    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }

    }

    public enum MenuItemType
    {
        MainPage,
        JamaRakamPage,
        NoticeBoad,
        AddOtherMember,
        Settings,
        About,
        Exit

    }
    #endregion


    #region SettingsFile
    public class Settings
    {
        /// <summary>
        /// One shared instance, created when the class is first used.
        /// </summary>
        public static readonly Settings Default = new Settings();

        public string SomeSetting { get; set; }
    }
    #endregion


    #region ResourceProvider
    //Instance Extension for easy use in Xaml
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private const string ResourceId = "ZenleRio.Resources.AppResources";
        /// <summary>
        /// Shared by every extension instance; the resource set is only loaded on the first
        /// translation.
        /// </summary>
        private static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() =>
                         new ResourceManager(ResourceId,
                             typeof(TranslateExtension).GetTypeInfo().Assembly));
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A markup use with no Text yields an empty string instead of a failed lookup.
            if (Text == null)
                return "";
            var ci = new CultureInfo(App.CurrentLanguage);
            var translation = resmgr.Value.GetString(Text, ci);
            if (translation == null)
            {
                translation = Text; // returns the not found key to signal the missing translation   
            }
            return translation;
        }
    }
    #endregion

}
