/*
 * Builds the category dashboard from a fixed list of tiles, each an image with a bold caption,
 * added in list order to DashboardList. The constructor must fill items and create the tap
 * recognizer before calling InitDashboard, because that method reads both. One recognizer is
 * shared by every tile image. Each image's ClassId packs the tile's query parameter and display
 * name. A tap splits ClassId back into those two parts and pushes a MainPage that searches for the
 * parameter and shows the name as its title.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HDWallpaper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ContentPage
    {
        /// <summary>
        /// Tile definitions in display order; only the constructor writes to it and only
        /// InitDashboard reads it.
        /// </summary>
        private List<DashboardModel> items;
        /// <summary>
        /// Attached to every tile image, so the handler tells tiles apart only by the sender's
        /// ClassId.
        /// </summary>
        private TapGestureRecognizer tapGestureRecognizer;
        public Dashboard()
        {
            InitializeComponent();

            items = new List<DashboardModel>();

            // The "likes" parameter makes MainPage read saved wallpapers from the local database
            // instead of running a search.
            items.Add(new DashboardModel { CategoryName = "My Likes", CategoryImage = "flower1.png", CommandParameter = "likes" });

            items.Add(new DashboardModel { CategoryName = "Landscapes", CategoryImage = "landscape.png", CommandParameter = "landscape" });

            items.Add(new DashboardModel { CategoryName = "Winter", CategoryImage = "winter.png", CommandParameter = "winter" });

            items.Add(new DashboardModel { CategoryName = "Mountains", CategoryImage = "mountain.png", CommandParameter = "mountain" });

            items.Add(new DashboardModel { CategoryName = "Waterfall", CategoryImage = "waterfall.png", CommandParameter = "waterfall" });

            items.Add(new DashboardModel { CategoryName = "Island", CategoryImage = "island.png", CommandParameter = "island" });

            items.Add(new DashboardModel { CategoryName = "Beaches", CategoryImage = "seascape.png", CommandParameter = "beach" });

            items.Add(new DashboardModel { CategoryName = "Gardens", CategoryImage = "garden.png", CommandParameter = "garden" });

            items.Add(new DashboardModel { CategoryName = "Flowers", CategoryImage = "flower.png", CommandParameter = "flower" });

            items.Add(new DashboardModel { CategoryName = "Town", CategoryImage = "cityscape.png", CommandParameter = "town" });

            items.Add(new DashboardModel { CategoryName = "Wildlife", CategoryImage = "wildlife.png", CommandParameter = "wildlife" });

            // CommandParameter, not CategoryName, becomes the search query, so "Sealife" searches
            // for "sea-life".
            items.Add(new DashboardModel { CategoryName = "Sealife", CategoryImage = "sea_life.png", CommandParameter = "sea-life" });

            items.Add(new DashboardModel { CategoryName = "Dogs and Cats", CategoryImage = "dog_cat.png", CommandParameter = "cat-and-dog" });

            // Here the query is "vehicle" while the caption reads "Automobiles".
            items.Add(new DashboardModel { CategoryName = "Automobiles", CategoryImage = "automobile.png", CommandParameter = "vehicle" });

            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestureRecognizer_Tapped;

            // Must come after the list and recognizer are set up, or no tiles would be built or
            // none would respond to taps.
            InitDashboard();
        }

        private void InitDashboard()
        {
            foreach (var item in items)
            {
                // For the Winter tile, ClassId becomes "winter$Winter", which the tap handler
                // splits on '$'.
                var image = new Image
                {
                    Source = ImageSource.FromFile(item.CategoryImage),
                    ClassId = $"{item.CommandParameter}${ item.CategoryName}",
                    HeightRequest = 250,
                    WidthRequest = 180
                };
                // Only the image takes taps; the caption below it does not.
                image.GestureRecognizers.Add(tapGestureRecognizer);
                var dashboardItem = new StackLayout
                {
                    Children =
                    {
                        image,
                        new StackLayout()
                        {
                            Children = { new Label() {
                                        Text=item.CategoryName,
                                        HorizontalOptions=LayoutOptions.CenterAndExpand,
                                        VerticalOptions=LayoutOptions.Center,
                                        VerticalTextAlignment=TextAlignment.Center,
                                        HorizontalTextAlignment=TextAlignment.Center,
                                    FontAttributes=FontAttributes.Bold
                                    } },
                            Padding=new Thickness(10,5,10,15)
                        }
                    },
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0
                };
                // Tiles appear in the same order as the items list.
                DashboardList.Children.Add(dashboardItem);
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // parts[0] is the search parameter and parts[1] the page title, in the order written
                // when the tile was built.
                var parts = ((Image)sender).ClassId.Split('$');
                // For "winter$Winter", this opens MainPage("winter", "Winter").
                Navigation.PushAsync(new MainPage(parts[0],parts[1]));
            }
            catch (Exception ex)
            {
                Console.Write(ex.InnerException);
            }
        }
    }
}
