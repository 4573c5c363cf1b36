using System;
using System.Runtime.Serialization.Json;

namespace LayersDTO
{
    /// <summary>
    /// Marked Serializable for binary and runtime serializers. Filename and FolderName are optional
    /// overrides.
    /// </summary>
    [Serializable]
    public class UrlObject
    {
        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// If set, then it defines another for wordpress.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string Filename { get; set; }

        /// <summary>
        /// If set, it defines another folder in wordpress.
        /// </summary>
        /// <value>
        /// The name of the folder.
        /// </value>
        public string FolderName { get; set; }
    }
}
