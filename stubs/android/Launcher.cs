// Stand-in for Android's launcher: starts the app's MainLauncher activity and hands the text screen the lines of standard input.
using System;
using System.Reflection;

namespace Xamarin.Forms.Platform.Android
{
    public static class Launcher
    {
        public static int Main()
        {
            var screen = Screen.Launch(Assembly.GetEntryAssembly());
            Console.Write(screen.Show());
            string line;
            while (!screen.Closed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                screen.Do(line);
            return 0;
        }
    }
}
