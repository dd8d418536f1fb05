namespace Jalvalia.Models
{
    /// <summary>
    /// Wishlist request (AppName, CustomerGuId) and one item of the reply.
    /// </summary>
    public class Wishlist
    {
        public int AppName { get; set; }

        public string CustomerGuId { get; set; }

        public string ProductCat { get; set; }

        public string ProductItem { get; set; }
    }
}
