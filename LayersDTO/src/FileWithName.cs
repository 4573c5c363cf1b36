/*
 * Raw image bytes paired with a file name.
 */
namespace LayersDTO
{
    public class FileWithName
    {
        public byte[] Image { get; set; }
        public string Filename { get; set; }
    }
}
