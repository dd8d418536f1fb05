/*
 * Plain holder for a name, address, store type and two phone numbers kept as long values.
 */
namespace Jalvalia.Models
{
    public class AccountDemo
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public long MobileNo { get; set; }
        public long LandlineNo { get; set; }
        public string StoreType { get; set; }
    }
}
