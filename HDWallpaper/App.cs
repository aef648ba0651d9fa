using Xamarin.Forms;

namespace HDWallpaper
{
    /// <summary>
    /// The app's start: a navigation stack over the Dashboard.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// True while a photo popup is open; Back on MainPage then closes the popups.
        /// </summary>
        public static bool IsPopupOpen { get; set; }

        /// <summary>
        /// Screen width in units, set by the platform before the app starts.
        /// </summary>
        public static double ScreenWidth { get; set; }

        public App()
        {
            DependencyService.Register<HDWallpaperDB.ISQLiteHelper, HDWallpaperDB.SQLiteHelper>();
            MainPage = new NavigationPage(new Dashboard());
        }
    }
}
