/*
 * Category that pairs a string Id with a Name.
 */
namespace LayersDTO
{
    public class Category
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
