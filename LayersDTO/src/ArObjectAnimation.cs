/*
 * One animation entry made of a name, a URL and an integer Order.
 */
namespace LayersDTO;

public class ArObjectAnimation
{
    #region Properties

    public int Order { get; set; }
    public string Name { get; set; }
    public string Url { get; set; }

    #endregion
}
