/*
 * Classes shaped like the search service's JSON, deserialized by Json.NET. Result is also rebuilt
 * from stored likes, so both sources share one type.
 */
using System;
using System.Collections.Generic;

namespace HDWallpaper
{
    /// <summary>
    /// The search response: one page of matching photos.
    /// </summary>
    public class Wallpaper
    {
        public List<Result> results { get; set; }
    }

    public class Result
    {
        public string id { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        /// <summary>
        /// width and height feed the portrait filter in MainPage.
        /// </summary>
        public int width { get; set; }
        public int height { get; set; }
        public string color { get; set; }
        public string description { get; set; }
        public string alt_description { get; set; }
        /// <summary>
        /// Holds several URLs for the same photo; the tiles load small.
        /// </summary>
        public Urls urls { get; set; }
        public int likes { get; set; }
    }

    /// <summary>
    /// Holds one URL per image variant; properties are matched by name to the JSON keys.
    /// </summary>
    public class Urls
    {
        public string raw { get; set; }
        public string full { get; set; }
        public string regular { get; set; }
        public string small { get; set; }
        public string thumb { get; set; }
    }
}
