namespace Jalvalia.Models
{
    /// <summary>
    /// A product category; ToString supplies the display name.
    /// </summary>
    public class ProductCategory
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
