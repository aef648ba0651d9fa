using SQLite;

namespace HDWallpaperDB
{
    /// <summary>
    /// One liked photo, stored with the fields the popup needs to show it again.
    /// </summary>
    public class WallpaperLike
    {
        [PrimaryKey]
        public string id { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        public string color { get; set; }
        public string description { get; set; }
        public string alt_description { get; set; }
        public string full { get; set; }
        public string raw { get; set; }
        public string regular { get; set; }
        public string small { get; set; }
        public string thumb { get; set; }
    }
}
