/*
 * Membership id and points balance, both strings, with no JSON key mapping.
 */
using Newtonsoft.Json;
namespace Jalvalia.Models
{
    public class LoyaltyPoints
    {
        public string MembershipId { get; set; }

        public string PointsBalance { get; set; }
    }
}
