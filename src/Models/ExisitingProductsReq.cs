namespace Jalvalia.Models
{
    /// <summary>
    /// Request for a customer's registered products or service requests.
    /// </summary>
    public class ExisitingProductsReq
    {
        public string CustomerGuId { get; set; }
    }
}
