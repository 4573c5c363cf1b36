using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// An Entry that a platform renderer draws without its underline; it adds no members.
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
