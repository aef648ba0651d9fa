/*
 * Wraps a SQLite connection in a lazily created singleton per entity type T, offering insert,
 * delete by key, lookup by key and listing. The connection comes from the platform implementation
 * registered with the Xamarin.Forms DependencyService. The constructor opens the connection and
 * then creates the tables, so any caller going through Instance gets an initialized store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;

namespace HDWallpaperDB
{
    public class DBManager<T> where T : new()
    {


        SQLiteConnection Connection;
        /// <summary>
        /// Static fields are kept separately for each closed generic type, so DBManager&lt;A&gt;
        /// and DBManager&lt;B&gt; each hold their own instance and connection.
        /// </summary>
        static DBManager<T> _instance;
        static readonly object InstanceLock = new object();

        public object SyncObject = new object();
        public DBManager()
        {
            Connection = DependencyService.Get<ISQLiteHelper>().GetConnection();
            CreateTables();

        }

        public static DBManager<T> Instance
        {
            get
            {
                // The check is locked, so two threads arriving first share one connection.
                lock (InstanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new DBManager<T>();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Only these types get tables, whatever T is.
        /// </summary>
        static Type[] DatabaseTables = new Type[]
   {
         typeof(WallpaperLike)
   };

        public void CreateTables() 
        {
            foreach (var type in DatabaseTables)
            {
                Connection.CreateTable(type);
            }
        }

        public int Insert(T entity)
        {
		    return Connection.Insert(entity);
        }

        public void DeleteById(string Id)
        {
            lock (SyncObject)
            {
                
                Connection.Delete<T>(Id);
            } 
        }

        public List<T> GetAll()
        {
            return Connection.Table<T>().ToList();
        }

        public T GetById(string id)
        {
            return Connection.Find<T>(id);
        }
    }
}
