namespace Jalvalia.Models
{
    /// <summary>
    /// A service or installation request type.
    /// </summary>
    public class RequestType
    {
        public string CallSubTypeId { get; set; }

        public string CallSubTypeName { get; set; }
    }
}
