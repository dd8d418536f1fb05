using Jalvalia.Models;
using Jalvalia.Services.IService;

namespace Jalvalia.Services.Service
{
    public class LoyaltyPointService : ILoyaltyPointService
    {
        #region Declarations

        /// <summary>
        /// Fixed values returned for every caller; nothing is fetched from the backend.
        /// </summary>
        private LoyaltyPoints MockLoyaltyPoints = new LoyaltyPoints
        {
            MembershipId = "HAV00001",
            PointsBalance = "5000"
        };

        #endregion

        #region MethodImplementations

        /// <summary>
        /// Synchronous; ignores the customer id and always returns the same shared instance, so
        /// changes a caller makes to it are seen by later callers.
        /// </summary>
        public LoyaltyPoints GetLoyaltyPoints(string customerId)
        {
            return MockLoyaltyPoints;
        }

        #endregion
    }
}
