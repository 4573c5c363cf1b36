/*
 * Resolves the path of a local database file through the platform IFileHelper registered with the
 * Xamarin.Forms DependencyService; the nested class computes the path once in its constructor and
 * exposes it read-only.
 */
using Xamarin.Forms;
using LayersAppV3.Core.Mvvm.Interfaces;

namespace LayersAppV3.Core.Utilities
{
    public class BaseAppConfiguratuion
    {
        public BaseAppConfiguratuion()
        {
        }

        public class BaseAppConfiguration
        {
            public string DatabasePath { get; private set; }

            public BaseAppConfiguration()
            {
                DatabasePath = DependencyService.Get<IFileHelper>().GetLocalFilePath("Database.db3");
            }

            public BaseAppConfiguration(string dbName)
            {
                DatabasePath = DependencyService.Get<IFileHelper>().GetLocalFilePath(dbName);
            }

        }
    }
}
