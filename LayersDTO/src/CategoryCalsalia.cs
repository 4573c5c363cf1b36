/*
 * Category known only by its name; CalsaliaRoute holds a list of these.
 */
namespace LayersDTO
{
    public class CategoryCalsalia
    {
        public string Name { get; set; }
    }
}
