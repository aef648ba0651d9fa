using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using HDWallpaper.Platform;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HDWallpaper.Tests
{
    /// <summary>
    /// Runs the app as the start command does: through the platform stand-in, against the search
    /// service's replacement on a free loopback port. The database and the device's files live in
    /// a folder of the tests' own.
    /// </summary>
    public static class Harness
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "HDWallpaper.Tests." + Environment.ProcessId);
        public static readonly string SearchHost;
        private static readonly StringWriter output = new StringWriter();

        static Harness()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            DeviceStorage.Folder = Folder;
            var port = FreePort();
            SearchService.Service.Start(port);
            SearchHost = $"http://127.0.0.1:{port}";
            Environment.SetEnvironmentVariable("HDWALLPAPER_SEARCH_HOST", SearchHost);
            Console.SetOut(output);
            Phone.Start();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// All that the app and the platform have printed: toasts, shared text, the wallpaper.
        /// </summary>
        public static string Output
        {
            get { lock (Console.Out) return output.ToString(); }
        }

        public static T Ui<T>(Func<T> func) => Phone.Ui.Invoke(func);

        public static T Find<T>(Element page, string name) => Ui(() => page.FindByName<T>(name));

        public static void Until(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!Ui(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Opens the app afresh, on its Dashboard.
        /// </summary>
        public static Page Launch()
        {
            Ui(() => PopupNavigation.Instance.PopAllAsync(false));
            App.IsPopupOpen = false;
            Phone.Launch();
            return Ui(() => Phone.Top);
        }

        public static string[] Tiles(Page page) => Ui(() => page.Descendants().OfType<Image>().Select(image => image.ClassId).ToArray());

        /// <summary>
        /// Taps the named category on a fresh Dashboard and waits for its page to load.
        /// </summary>
        public static MainPage OpenCategory(string name)
        {
            var dashboard = Launch();
            Phone.Tap(Ui(() => dashboard.Descendants().OfType<Image>().First(image => image.ClassId.EndsWith("$" + name))));
            var page = (MainPage)Ui(() => Phone.Top);
            Until(() => !page.FindByName<ActivityIndicator>("activityIndicator").IsRunning);
            return page;
        }

        /// <summary>
        /// Taps a photo tile and waits until the popup's icons show.
        /// </summary>
        public static WallpaperPagePopup OpenPhoto(MainPage page, string id)
        {
            Phone.Tap(Ui(() => page.Descendants().OfType<Image>().First(image => image.ClassId == id)));
            var popup = (WallpaperPagePopup)Ui(() => Phone.Top);
            Until(() => popup.FindByName<Image>("btnDownload").Opacity == 1);
            return popup;
        }
    }
}
