/*
 * Contract each platform implements to hand DBManager its SQLite connection.
 */
using SQLite;

namespace HDWallpaperDB
{
    public interface ISQLiteHelper
    {
        SQLiteConnection GetConnection();
    }
}
