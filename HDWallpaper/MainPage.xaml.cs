/*
 * Shows one category's wallpapers as framed tiles in flexLayout, taken either from paged photo
 * search results or from likes stored in the local database. Each tile's image carries its
 * wallpaper id in ClassId and shares one tap recognizer. A tap finds the matching Result in
 * Wallpapers and opens it in a popup, setting App.IsPopupOpen so the back button closes popups
 * first. For searches, pageIndex starts at 1 and advances after every load attempt. Scrolling near
 * the bottom requests the next page unless the activity indicator shows a load in progress. Each
 * tile is added together with its Result, so every visible tile can be found by id.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HDWallpaper
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// The value "likes" switches the page from search mode to the saved-likes mode, both here
        /// and in the scroll handler.
        /// </summary>
        public string SearchParam { get; set; }
        /// <summary>
        /// The tap handler looks tiles up here by id, so each shown wallpaper must also be added to
        /// this collection.
        /// </summary>
        public ObservableCollection<Result> Wallpapers { get { return wallpapers; } }
    
        /// <summary>
        /// {0} is the 1-based page number and {1} the category query; each page asks for up to 30
        /// results. HDWALLPAPER_SEARCH_HOST, when set, replaces the service's scheme, host and port.
        /// </summary>
        string SearchUrl = (Environment.GetEnvironmentVariable("HDWALLPAPER_SEARCH_HOST") ?? "https://api.unsplash.com") + "/search/photos?page={0}&query={1}&per_page=30&client_id=YOUR_UNSPLASH_ACCESS_KEY";
        /// <summary>
        /// Next page to request; it rises after each attempt, whether it succeeded or failed.
        /// </summary>
        private int pageIndex = 1;

        ObservableCollection<Result> wallpapers = new ObservableCollection<Result>();
        private TapGestureRecognizer tapGestureRecognizer;
        /// <summary>
        /// param drives the query or likes mode; title only sets the page heading.
        /// </summary>
        public MainPage(string param,string title)
        {
            InitializeComponent();
            this.Title = title;
            SearchParam = param;
            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;

            if(SearchParam!= "likes") { 
                LoadBitmapCollection(pageIndex);
            }
            else
            {
                LoadLikesCollection();
            }
        }

        /// <summary>
        /// Reads all stored likes at once and builds tiles the same way as search results. Each row
        /// is copied into a Result so the popup gets the same type in both modes.
        /// </summary>
        private void LoadLikesCollection()
        {
            try
            {
                activityIndicator.IsRunning = true;
                activityIndicator.IsVisible = true;
                var likes= HDWallpaperDB.DBManager<HDWallpaperDB.WallpaperLike>.Instance.GetAll();
               
                // With no stored likes, a single text label replaces the grid.
                if (likes.Count() > 0)
                {
                     foreach (var item in likes)
                {
                        Image image = new Image
                        {
                            Source = ImageSource.FromUri(new Uri(item.small + "?width=135&height=220&mode=max")),
                            Aspect = Aspect.AspectFill,
                            ClassId = item.id,
                            WidthRequest = 135,
                            HeightRequest = 220
                        };
                        image.GestureRecognizers.Add(tapGestureRecognizer);

                        StackLayout wrapLayout = new StackLayout
                        {
                            Children = {                   
                                new Frame
                                {
                                   Content= image,
                                   Padding=new Thickness(10),
                                   CornerRadius=6,
                                   BackgroundColor=Color.FromHex("#757575")
                                },
                                new BoxView
                                {
                                    HeightRequest = 15
                                }
                            },
                            Orientation = StackOrientation.Vertical
                        };
                        flexLayout.Children.Add(wrapLayout);
                       // Only the stored fields are copied; created_at, updated_at and likes keep
                       // their default values.
                       var liked = new Result
                       {
                            id = item.id,
                            height = item.height,
                            width = item.width,
                            color = item.color,
                            alt_description = item.alt_description,
                            description = item.description,
                            urls = new Urls { full = item.full, raw = item.raw, regular = item.regular, small = item.small, thumb = item.thumb }
                        };
                    Wallpapers.Add(liked);
                }
                }
                else
                {
                    flexLayout.Children.Add(new Label { Text = "Likes images are not found." });
                }
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
            }
            catch (Exception ex)
            {
                Console.Write(ex.InnerException);
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                App.IsPopupOpen = true;
                var classID = ((Image)sender).ClassId;
                // Takes the first Result whose id matches; if none matches, the popup receives
                // null.
                var wallpaper = Wallpapers.FirstOrDefault(w => w.id == classID);
                PopupNavigation.Instance.PushAsync(new WallpaperPagePopup(wallpaper),true);
            }
            catch (Exception ex)
            {
                Console.Write(ex.InnerException);
            }
        }

        /// <summary>
        /// Not awaited by its callers. The activity indicator set below acts as the busy flag that
        /// ScrollView_Scrolled checks before starting another load.
        /// </summary>
        private async void LoadBitmapCollection(int index)
        {
            activityIndicator.IsRunning = true;
            activityIndicator.IsVisible = true;
            // For page 2 of "winter", this gives
            // ".../search/photos?page=2&query=winter&per_page=30&client_id=...".
            var url = string.Format(SearchUrl, index, SearchParam);
            try
            {
                // The continuation runs on the UI thread because it adds views; its faults reach
                // the catch below through the await.
                await ServiceHandler.Get<Wallpaper>(url).ContinueWith(t =>
                {
                    // A failed request, such as a network error, adds a message label below any
                    // tiles already shown.
                    if (t.IsFaulted)
                    {
                        flexLayout.Children.Add(new Label { Text = "Cannot access list of bitmap files" });

                    }
                    else if (t.Result != null)
                    {
                        foreach (var item in t.Result.results)
                        {
                            // Uses integer arithmetic, so only portrait photos taller than about
                            // 4:3 are kept. For width 3000, minHeight is 1000 + 3000 = 4000:
                            // height 4000 is skipped and 4500 is kept.
                            var minHeight = (item.width / 3) + item.width;
                            if (item.height > minHeight)
                            {
                                Image image = new Image
                                {
                                    Source = ImageSource.FromUri(new Uri(item.urls.small + "?width=135&height=220&mode=max")),
                                    Aspect = Aspect.AspectFill,
                                    ClassId = item.id,
                                    WidthRequest = 135,
                                    HeightRequest = 220
                                };
                                image.GestureRecognizers.Add(tapGestureRecognizer);

                                StackLayout wrapLayout = new StackLayout
                                {
                                    Children = {                   
                                new Frame
                                {
                                   Content= image,
                                   Padding=new Thickness(10),
                                   CornerRadius=6,
                                   BackgroundColor=Color.FromHex("#757575")
                                },
                                new BoxView
                                {
                                    HeightRequest = 15
                                }
                            },
                                    Orientation = StackOrientation.Vertical
                                };
                                flexLayout.Children.Add(wrapLayout);
                                // Filtered-out photos are never stored, so Wallpapers holds
                                // exactly the results that have tiles.
                                Wallpapers.Add(item);
                            }
                        }
                    }

                    activityIndicator.IsRunning = false;
                    activityIndicator.IsVisible = false;
                    // Advances even after a fault or an empty response, so a failed page is not
                    // requested again.
                    pageIndex++;
                }
                   , TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (Exception ex)
            {
                // A fault while building the tiles ends the load as a failed request does.
                Console.Write(ex);
                // Clears the busy flag so scrolling can start the next load.
                activityIndicator.IsRunning = false;
                activityIndicator.IsVisible = false;
                pageIndex++;
            }
        }

        void ScrollView_Scrolled(object sender, Xamarin.Forms.ScrolledEventArgs e)
        {
            // Likes mode loads everything at once, so scrolling never requests more.
            if (SearchParam != "likes")
            {
                var view = sender as ScrollView;
                // ContentSize.Height minus Height is the largest possible scroll offset. With
                // content 2000 and view 800, the threshold is 1185, so any ScrollY of 1185 or more
                // counts as the bottom.
                double verticalOffsetYPosition = (view.ContentSize.Height - view.Height) - 15;
                if (verticalOffsetYPosition <= e.ScrollY)
                {
                    // Scroll events keep firing near the bottom; this check keeps a second request
                    // from starting while one is still in flight.
                    if (!activityIndicator.IsRunning)
                    {
                        LoadBitmapCollection(pageIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Returning true consumes the back press so it closes the open popups. Returning false
        /// lets normal page navigation go back.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (App.IsPopupOpen)
            {
                App.IsPopupOpen = false;
                System.Threading.Tasks.Task.Run(() =>  PopupNavigation.Instance.PopAllAsync() );

                return true;
            }

            return false;
        }
    }
}
