/*
 * Declares three asynchronous password recovery calls: checking a user name, requesting a new OTP
 * and setting the new password.
 */
using Jalvalia.Models;
using System.Threading.Tasks;

namespace Jalvalia.Services.IService
{
    public interface IForgotPasswordService
    {
        Task<ForgotPasswordOTP> GetNewOtp(ForgotPasswordOTP request);
        Task<ChangePassword> SetNewPassword(ChangePassword details);
        Task<ForgotPassword> ValidateUserName(string userName);
    }
}
