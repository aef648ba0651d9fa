using System;
using System.IO;
using SQLite;

namespace HDWallpaperDB
{
    /// <summary>
    /// Opens the app's database file in its local data folder.
    /// </summary>
    public class SQLiteHelper : ISQLiteHelper
    {
        public SQLiteConnection GetConnection()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return new SQLiteConnection(Path.Combine(folder, "HDWallpaper.db3"));
        }
    }
}
