/*
 * Plain data for one dashboard tile: caption, image file and query parameter.
 */
namespace HDWallpaper
{
    public class DashboardModel
    {
        public string CategoryName { get; set; }
        public string CategoryImage { get; set; }
        /// <summary>
        /// Sent to MainPage as SearchParam and used as the search query, except "likes", which
        /// selects saved wallpapers.
        /// </summary>
        public string CommandParameter { get; set; }
    }
}
