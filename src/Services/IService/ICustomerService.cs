/*
 * Declares the customer account contract: login checks, sign-up with OTP checking, profile read
 * and update, wishlist, notifications, feedback, and address create, read, update and delete.
 * Every member is asynchronous and returns a Task of a model type. Most members take a request
 * model and return a response model, so a caller that holds only this interface never sees how the
 * data is fetched.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Jalvalia.Models;

namespace Jalvalia.Services.IService
{
    public interface ICustomerService
    {
        Task<Login> ValidateCustomer(string userName, string password);
        /// <summary>
        /// Takes only a user name and no password, but returns the same Login type as
        /// ValidateCustomer.
        /// </summary>
        Task<Login> ValidateCustomerOTP(string userName);
        Task<Register> RegisterCustomer(Register customerDetails);
        Task<ObservableCollection<Wishlist>> GetUserWishlist();
        Task<CustomerProfile> GetCustomerDetails(string customerGuid);
        Task<CustomerProfileUpdate> UpdateCustomerProfile(CustomerProfileUpdate customerProfile);
        Task<BuyOnlineRes> GetCustomerValidationToken(BuyOnlineReq customerDetails);
        Task<ObservableCollection<Notification>> GetNotifications(Notification notificationReq);
        Task<OTPValidation> ValidateSignUpOtp(OTPValidation otpValidationReq);
        Task<CustomerFeedback> SendCustomerFeedback(CustomerFeedback custFeedbackReq);
        /// <summary>
        /// The int source and the string value are passed through without any typed meaning, and
        /// the answer is a plain bool.
        /// </summary>
        Task<bool> CheckMobileEmailUnique(int source, string value);
        Task<ObservableCollection<Address>> GetCustomerAddresses(AddressListReq req);
		Task<AddAddressResponse> AddCustomerAddress(AddAddressReq req);
        Task<UpdateAddressResponse> UpdateCustomerAddress(UpdateAddressReq req);
        Task<AddressDetails> ViewCustomerAddress(AddressDetailsReq req);
        Task<DeleteAddressResponse> DeleteCustomerAddress(AddressDetailsReq req);
    }
}
