using System.Threading.Tasks;

namespace SelneNor.Core.Mvvm.Interfaces
{
    /// <summary>
    /// The device's file store, in folders named by the caller (a layer id, "Routes", ...). The
    /// platform implements it and registers it with the DependencyService.
    /// </summary>
    public interface ISaveAndLoad
    {
        /// <summary>
        /// The local path of the stored file, or null when it is not stored.
        /// </summary>
        string LoadFile(string fileName, string folderId);

        /// <summary>
        /// Stores the bytes and returns the local path of the file.
        /// </summary>
        string SaveFile(string fileName, string folderId, byte[] data);

        void DeleteFile(string fileName, string folderId);

        void DeleteFiles(string folderId);

        Task SaveFileToGalleryAsync(string fileName, string folderName, byte[] data);
    }
}
