namespace Jalvalia.Models
{
    /// <summary>
    /// A product. As a request, Id holds the sub-category SubId to list; SubId is the product code.
    /// ToString supplies the display name.
    /// </summary>
    public class ProductMaster
    {
        public string Id { get; set; }

        public string SubId { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
