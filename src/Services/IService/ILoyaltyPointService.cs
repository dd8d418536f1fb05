using Jalvalia.Models;

namespace Jalvalia.Services.IService
{
    /// <summary>
    /// Loyalty point lookup.
    /// </summary>
    public interface ILoyaltyPointService
    {
        /// <summary>
        /// Synchronous, so it blocks the caller until it returns.
        /// </summary>
        LoyaltyPoints GetLoyaltyPoints(string customerId);
    }
}
