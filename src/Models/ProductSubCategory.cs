namespace Jalvalia.Models
{
    /// <summary>
    /// A product sub-category. As a request, Id holds the category to list; SubId filters the
    /// product masters and MapId is what a registration or request sends. ToString supplies the
    /// display name.
    /// </summary>
    public class ProductSubCategory
    {
        public string Id { get; set; }

        public string SubId { get; set; }

        public string MapId { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
