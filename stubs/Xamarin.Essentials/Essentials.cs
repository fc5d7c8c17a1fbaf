// Stand-in for the Xamarin.Essentials package on the stand-in device: the two members the app
// calls, as the package's platform builds implement them on a phone.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>
        /// A folder of the running app's own under the user's local application data.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                string folder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                    Assembly.GetEntryAssembly().GetName().Name);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    public static class Email
    {
        /// <summary>
        /// The device's mail client: it prints the composed mail in full.
        /// </summary>
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            Console.WriteLine("MAIL to: " + string.Join(", ", to));
            Console.WriteLine("subject: " + subject);
            Console.WriteLine(body);
            return Task.CompletedTask;
        }
    }
}
