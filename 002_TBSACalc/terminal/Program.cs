// The app's own start on the stand-in device, in the place of a phone's platform project: it
// readies the device, registers the platform classes that the shared code asks for and runs App.
using System;
using System.IO;
using SQLite;
using StandInDevice;
using TBSACalc.SQLite;
using TBSACalc.TouchAction;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TBSACalc.Terminal
{
    public static class Program
    {
        public static int Main()
        {
            Start();
            return Phone.Run(Console.In);
        }

        public static void Start()
        {
            Phone.Ready();
            DependencyService.Register<ISQLite, SQLitePlatform>();
            DependencyService.Register<IWebViewBaseUrl, WebViewBaseUrl>();
            // The platform side of TouchEffect: the device's touches on the element that carries it.
            Phone.Touched = (element, effect, action, id, location) => (effect as TouchEffect)?.OnTouchAction(
                element, new TouchActionEventArgs(id, (TouchActionType)Enum.Parse(typeof(TouchActionType), action), location));
            Phone.Start(new App());
        }

        private class SQLitePlatform : ISQLite
        {
            public SQLiteConnection GetConnection() => new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, "TBSACalc.db3"));
        }

        private class WebViewBaseUrl : IWebViewBaseUrl
        {
            // The folder the program runs from, where logo.png lies.
            public string BaseUrl => new Uri(AppContext.BaseDirectory).AbsoluteUri;
        }
    }
}
