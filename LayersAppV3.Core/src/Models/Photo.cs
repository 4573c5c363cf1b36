/*
 * A photo with an image source and a Name that GetBase64 passes to FileHelper as the file to
 * encode. Each instance gets a new GUID string Id, which only the class can set.
 */
using LayersAppV3.Core.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.Models
{
    public class Photo
    {
        public Photo()
        {
            Id = Guid.NewGuid().ToString();
        }
        public ImageSource ImageSource { get; set; }
        public async Task<string> GetBase64()
        {
            return await FileHelper.GetBase64StringFromFile(Name);
        }

        public string Name { get; set; }
        public string Id { get; private set; }
    }
}
