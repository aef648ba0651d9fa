/*
 * Drives the app end to end through Harness: each test launches afresh, opens a category from the
 * Dashboard, waits for its activity indicator to stop, then reads the tiles as the ClassId of each
 * Image in page order. The tests check the category tiles, the portrait-only first page, a single
 * append of page two on scrolling, and how a failed, missing or empty search answer ends the load.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HDWallpaper.Platform;
using Xamarin.Forms;
using Xunit;
using static HDWallpaper.Tests.Harness;

namespace HDWallpaper.Tests
{
    public class BrowseTests
    {
        // Page 1 of "landscape" holds land-01 to land-30; 03, 09, 14 and 22 are landscape-shaped and
        // 17 is exactly 3000 by 4000, not taller than width + width/3.
        private static readonly string[] PortraitPage1 = Enumerable.Range(1, 30).Except(new[] { 3, 9, 14, 17, 22 }).Select(n => $"land-{n:00}").ToArray();

        [Fact]
        public void StartShowsTheCategoriesAndATileOpensItsPage()
        {
            var dashboard = Launch();
            Assert.IsType<Dashboard>(dashboard);
            var names = Ui(() => dashboard.Descendants().OfType<Label>().Select(label => label.Text).ToList());
            // Fourteen labels and fourteen tiles: one labelled image per category, with My Likes
            // first.
            Assert.Equal(14, names.Count);
            Assert.Equal("My Likes", names[0]);
            Assert.Equal(14, Tiles(dashboard).Length);

            // A tile's ClassId joins the search parameter and the title with '$':
            // "landscape$Landscapes" opens a page with SearchParam "landscape" and Title
            // "Landscapes".
            Phone.Tap(Ui(() => dashboard.Descendants().OfType<Image>().Single(image => image.ClassId == "landscape$Landscapes")));

            var page = Assert.IsType<MainPage>(Ui(() => Phone.Top));
            Assert.Equal("Landscapes", page.Title);
            Assert.Equal("landscape", page.SearchParam);
        }

        [Fact]
        public void BrowseShowsOnlyThePortraitPhotosOfPageOne()
        {
            var page = OpenCategory("Landscapes");

            // Tiles keeps page order, so this checks the order as well as the 25 ids left after
            // the five exclusions.
            Assert.Equal(PortraitPage1, Tiles(page));
        }

        [Fact]
        public void ScrollingToTheBottomAppendsTheNextPageOnce()
        {
            var page = OpenCategory("Landscapes");
            var indicator = Find<ActivityIndicator>(page, "activityIndicator");
            // The offset at which the viewport's bottom meets the content: content height minus
            // view height.
            var end = Ui(() => page.Descendants().OfType<ScrollView>().Select(view => view.ContentSize.Height - view.Height).First());

            // At 16 short of the end no load starts, yet at 15 short one does, so the trigger lies
            // within that last unit.
            Phone.Scroll(end - 16);
            Assert.False(Ui(() => indicator.IsRunning));

            // One turn of the UI thread, so the load cannot end before the second scroll: a scroll
            // while page 2 loads must not ask for it again.
            Assert.True(Ui(() =>
            {
                Phone.Scroll(end - 15);
                var loading = indicator.IsRunning;
                Phone.Scroll(end);
                return loading;
            }));
            // Until polls on the UI thread every 50 ms and fails after 10 seconds.
            Until(() => !indicator.IsRunning);
            // Time for a second request of page 2, had one been made, to be answered.
            Thread.Sleep(300);

            // Page two's portrait ids appear once; a repeated request of page two would append
            // them a second time.
            Assert.Equal(PortraitPage1.Concat(new[] { "land-32", "land-33", "land-35", "land-36" }), Tiles(page));
        }

        [Fact]
        public void AFailedSearchShowsTheErrorAndAMissingPageShowsNothing()
        {
            try
            {
                // FreePort has released the port, so nothing answers there and the load fails with
                // the error label.
                Environment.SetEnvironmentVariable("HDWALLPAPER_SEARCH_HOST", $"http://127.0.0.1:{FreePort()}");
                var page = OpenCategory("Winter");
                Assert.Contains("Cannot access list of bitmap files", Ui(() => page.Descendants().OfType<Label>().Select(label => label.Text).ToList()));
                Assert.Empty(Tiles(page));

                // This path leads nowhere on the search service; the page then shows no label at
                // all.
                Environment.SetEnvironmentVariable("HDWALLPAPER_SEARCH_HOST", SearchHost + "/missing");
                page = OpenCategory("Winter");
                Assert.Empty(Ui(() => page.Descendants().OfType<Label>().ToList()));
                Assert.Empty(Tiles(page));

                // An answer with no list of results ends the load as a failure does.
                var listener = new HttpListener();
                var host = $"http://127.0.0.1:{FreePort()}";
                listener.Prefixes.Add(host + "/");
                listener.Start();
                // Answers every request with an empty JSON object until the listener stops.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        var context = await listener.GetContextAsync();
                        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{}"));
                        context.Response.Close();
                    }
                });
                Environment.SetEnvironmentVariable("HDWALLPAPER_SEARCH_HOST", host);
                page = OpenCategory("Winter");
                Assert.Empty(Tiles(page));
                listener.Stop();
            }
            finally
            {
                // Restores the Harness host even when an assertion fails, so later tests reach the
                // search service again.
                Environment.SetEnvironmentVariable("HDWALLPAPER_SEARCH_HOST", SearchHost);
            }
        }
    }
}
