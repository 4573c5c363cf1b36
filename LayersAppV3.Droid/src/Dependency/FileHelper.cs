/*
 * Resolves file paths for the shared code. GetLocalFilePath places a name in the app's personal
 * folder and, the first time, copies the bundled asset of the same name there, so the returned
 * path points to an existing file. The generic Get and Register members throw
 * NotSupportedException.
 */
using Android.App;
using LayersAppV3.Core.Mvvm.Interfaces;
using System;
using System.IO;
namespace LayersAppV3.Droid.Dependency
{
    public class FileHelper : IFileHelper
    {
        public FileHelper()
        {
        }

        public T Get<T>() where T : class
        {
            throw new NotSupportedException();
        }

        public string GetLocalFilePath(string filename)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string dbPath = System.IO.Path.Combine(path, filename);
            CopyDatabaseIfNotExists(dbPath, filename);
            return dbPath;
        }

        static void CopyDatabaseIfNotExists(string dbPath, string filename)
        {
            // The copy happens only for a missing file; an existing file is kept even if the asset
            // differs.
            if (!File.Exists(dbPath))
            {
                using (var br = new BinaryReader(Application.Context.Assets.Open(filename)))
                {
                    using (var bw = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                    {
                        byte[] buffer = new byte[2048];
                        int length = 0;
                        // Copies 2048-byte chunks until Read returns 0, writing only `length`
                        // bytes each time; a 5000-byte asset is written as 2048, 2048 and then
                        // 904.
                        while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, length);
                        }
                    }
                }
            }
        }

        public void Register<T>() where T : class, new()
        {
            throw new NotSupportedException();
        }

        public void Register<T>(T impl)
        {
            throw new NotSupportedException();
        }
    }
}
