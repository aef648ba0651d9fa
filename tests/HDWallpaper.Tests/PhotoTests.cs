/*
 * Tests the popup a photo tile opens: its image and icons, the heart that inserts and removes a
 * WallpaperLike row read back through DBManager and listed under My Likes, sharing, downloading,
 * setting the wallpaper, and closing by button or Back. Printed outcomes are checked by noting
 * Harness.Output's length before a tap and searching only the text after it. Saved files are
 * compared byte for byte with what the search service serves for the same id and size.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using HDWallpaper.Platform;
using HDWallpaperDB;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static HDWallpaper.Tests.Harness;

namespace HDWallpaper.Tests
{
    public class PhotoTests
    {
        private static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// The heart's source as text: "File: like.png" when the photo is liked, "File:
        /// disLike.png" when not.
        /// </summary>
        private static string Heart(WallpaperPagePopup popup) => Ui(() => Find<Image>(popup, "btnLikeDisLike").Source.ToString());

        /// <summary>
        /// Fetches the bytes served at {SearchHost}/photos/{id}/{size}.png, for comparing with
        /// files the app wrote.
        /// </summary>
        private static byte[] Image(string id, string size) => http.GetByteArrayAsync($"{SearchHost}/photos/{id}/{size}.png").Result;

        [Fact]
        public void TappingAPhotoOpensItsPopup()
        {
            var popup = OpenPhoto(OpenCategory("Landscapes"), "land-02");

            // The popup shows the regular size of the photo.
            Assert.Equal($"{SearchHost}/photos/land-02/regular.png", Ui(() => ((UriImageSource)Find<Image>(popup, "WallpaperImage").Source).Uri.ToString()));
            Assert.Equal("File: disLike.png", Heart(popup));
            Assert.Equal(1, Ui(() => Find<Image>(popup, "btnSharing").Opacity));
            Assert.True(App.IsPopupOpen);
        }

        [Fact]
        public void TheHeartStoresAndForgetsThePhotoAndMyLikesListsIt()
        {
            // The photo must start unliked, or the first tap would remove it instead.
            Assert.Null(DBManager<WallpaperLike>.Instance.GetById("land-04"));
            var popup = OpenPhoto(OpenCategory("Landscapes"), "land-04");

            Phone.Tap(Find<Image>(popup, "btnLikeDisLike"));
            Assert.Equal("File: like.png", Heart(popup));
            // The liked row keeps the photo's raw URL.
            Assert.Equal($"{SearchHost}/photos/land-04/raw.png", DBManager<WallpaperLike>.Instance.GetById("land-04").raw);

            var likes = OpenCategory("My Likes");
            Assert.Equal(new[] { "land-04" }, Tiles(likes));
            // My Likes has no further pages to load.
            Phone.Scroll();
            Assert.False(Ui(() => Find<ActivityIndicator>(likes, "activityIndicator").IsRunning));

            popup = OpenPhoto(likes, "land-04");
            Assert.Equal("File: like.png", Heart(popup));
            Phone.Tap(Find<Image>(popup, "btnLikeDisLike"));
            Assert.Equal("File: disLike.png", Heart(popup));
            Assert.Null(DBManager<WallpaperLike>.Instance.GetById("land-04"));

            likes = OpenCategory("My Likes");
            Assert.Empty(Tiles(likes));
            // An empty My Likes shows exactly one label, this message.
            Assert.Equal("Likes images are not found.", Ui(() => likes.Descendants().OfType<Label>().Single().Text));
        }

        [Fact]
        public void ShareHandsOnTheFullUrlAndTheCaption()
        {
            var popup = OpenPhoto(OpenCategory("Landscapes"), "land-05");
            // Text printed before the tap is skipped, so earlier tests' output cannot match.
            var before = Output.Length;

            Phone.Tap(Find<Image>(popup, "btnSharing"));

            // Sharing prints the full-size URL, a newline, then the caption.
            Assert.StartsWith($"{SearchHost}/photos/land-05/full.png\nHDWallpaper-App\n", Output.Substring(before));
        }

        [Fact]
        public void DownloadSavesTheRawImageAsTestAndToastsTheOutcome()
        {
            // A popup that was closed toasts no more.
            OpenPhoto(OpenCategory("Landscapes"), "land-06");
            // OpenCategory's Launch pops the first popup; the Single check below shows it adds no
            // second success toast.
            var popup = OpenPhoto(OpenCategory("Landscapes"), "land-06");
            var before = Output.Length;

            Phone.Tap(Find<Image>(popup, "btnDownload"));
            Until(() => Output.Substring(before).Contains("toast: File Saved Successfully."));
            Assert.Contains("toast: File downloading...", Output.Substring(before));
            Assert.Single(Output.Substring(before).Split('\n'), line => line == "toast: File Saved Successfully.");
            // The download is written as a file named Test in the test folder and holds the raw
            // size.
            Assert.Equal(Image("land-06", "raw"), File.ReadAllBytes(Path.Combine(Folder, "Test")));

            // A folder that is a file cannot be written: the platform reports a failed download.
            DeviceStorage.Folder = Path.Combine(Folder, "Test");
            try
            {
                before = Output.Length;
                Phone.Tap(Find<Image>(popup, "btnDownload"));
                Until(() => Output.Substring(before).Contains("toast: Downloading Failed."));
            }
            finally
            {
                // Restored so later downloads and the wallpaper land in Folder again.
                DeviceStorage.Folder = Folder;
            }
        }

        [Fact]
        public void SetWallpaperHandsOnTheFullImageAndClosesThePopup()
        {
            var popup = OpenPhoto(OpenCategory("Landscapes"), "land-07");

            Phone.Tap(Find<Button>(popup, "SetWallpaperButton"));
            // The loader shows as soon as the button is tapped, before the full image arrives.
            Assert.True(Ui(() => Find<ActivityIndicator>(popup, "Loader").IsVisible));
            Until(() => PopupNavigation.Instance.PopupStack.Count == 0);

            // The wallpaper file holds the full size, and closing the popup clears
            // App.IsPopupOpen.
            Assert.Equal(Image("land-07", "full"), File.ReadAllBytes(Path.Combine(Folder, "wallpaper")));
            Assert.False(App.IsPopupOpen);

            // A full image that cannot be fetched hides the loader and leaves the popup open.
            var photo = $"{SearchHost}/photos/land-07/";
            // Inserted directly so My Likes lists land-07 with a full URL on a port nothing
            // listens on.
            DBManager<WallpaperLike>.Instance.Insert(new WallpaperLike { id = "land-07", small = photo + "small.png", regular = photo + "regular.png", full = $"http://127.0.0.1:{FreePort()}/full.png" });
            try
            {
                popup = OpenPhoto(OpenCategory("My Likes"), "land-07");
                Phone.Tap(Find<Button>(popup, "SetWallpaperButton"));
                Until(() => !popup.FindByName<ActivityIndicator>("Loader").IsVisible);
                Assert.Same(popup, Ui(() => Phone.Top));
            }
            finally
            {
                // Deleted in any case, since other tests expect My Likes to hold only what they
                // liked.
                DBManager<WallpaperLike>.Instance.DeleteById("land-07");
            }
        }

        [Fact]
        public void TheCloseButtonClosesThePopup()
        {
            var page = OpenCategory("Landscapes");
            var popup = OpenPhoto(page, "land-08");

            // Taps the view holding CloseImage rather than the image itself.
            Phone.Tap(Ui(() => (View)Find<Image>(popup, "CloseImage").Parent));
            Until(() => PopupNavigation.Instance.PopupStack.Count == 0);

            Assert.Same(page, Ui(() => Phone.Top));
            Assert.False(App.IsPopupOpen);
        }

        [Fact]
        public void BackClosesAnOpenPopupElseLeavesThePage()
        {
            var page = OpenCategory("Landscapes");
            OpenPhoto(page, "land-10");

            // Back reports true when it closes an open popup.
            Assert.True(Phone.Back());
            Until(() => PopupNavigation.Instance.PopupStack.Count == 0);
            Assert.Same(page, Ui(() => Phone.Top));

            // With no popup open, Back leaves the category page for the Dashboard.
            Phone.Back();
            Assert.IsType<Dashboard>(Ui(() => Phone.Top));
        }
    }
}
