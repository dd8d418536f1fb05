namespace Jalvalia.Models
{
    /// <summary>
    /// Where a product is installed; Value is the code sent with the registration.
    /// </summary>
    public class ProductLocation
    {
        public string Name { get; set; }

        public int Value { get; set; }
    }
}
