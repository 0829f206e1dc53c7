/*
 * Holds app-wide shared state: a dependency container that is created on the first read of
 * Container, and an async SQLite connection that exists only after SQL.Initialize runs.
 */
using System;

using Unity;
using SQLite;

namespace Belvitra.Core
{
    public static class App
    {
        private static IUnityContainer _container;
        public static IUnityContainer Container
        {
            get => _container ?? (_container = new UnityContainer());
            private set => _container = value;
        }


        public static class SQL
        {
            public static void Initialize(String dbPath) => Db = new SQLiteAsyncConnection(dbPath, storeDateTimeAsTicks: true);

            private static SQLiteAsyncConnection _Db;
            public static SQLiteAsyncConnection Db
            {
                // Reading Db before Initialize throws here instead of handing back null.
                get => _Db ?? throw new NullReferenceException("Did you forget to use Initialize first?");
                set => _Db = value;
            }
        }
    }
}
