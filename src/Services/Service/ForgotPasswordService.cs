/*
 * Posts the steps of a password reset to the backend as JSON. Each method turns the reply back
 * into the same model type it sent: a user name wrapped in a ForgotPassword, an OTP request, or a
 * password change. Every method builds its URL from Constants.baseUri, checks connectivity, posts
 * through one HttpClient shared by the class, and deserializes the body. A failure inside the try,
 * including having no connection, is logged and ends in a null result. The methods keep no state
 * between calls, so the code itself imposes no order on them.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Jalvalia.Helpers;
using Jalvalia.Logger;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Jalvalia.Services.Service
{
    public class ForgotPasswordService : IForgotPasswordService
    {
        #region Declarations

        /// <summary>
        /// Resolved once, when the class is first used, and shared by every instance.
        /// </summary>
        private static readonly ILogLogger logger =
            DependencyService.Get<ILogManager>().GetLog();

        /// <summary>
        /// Static, so every instance and call of this class reuses the same client; MasterService
        /// keeps its own separate one.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        #endregion


        #region MethodImplementations

        public async Task<ForgotPasswordOTP> GetNewOtp(ForgotPasswordOTP request)
        {
            var url = Constants.baseUri + "/consumerAppForgotPasswordOTP";
            // Set before the body is serialized below, so the flag goes out in the request; the
            // caller's request object keeps the change.
            request.NewApk = true;
            ForgotPasswordOTP responseData = null;
            // Built outside the try, so an exception here, or a null request on the line above,
            // faults the returned task instead of being logged.
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    // With no connection the message reaches subscribers first, then this empty
                    // exception jumps to the catch, so the method logs and returns null without
                    // touching the network.
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                // The body is read whatever the HTTP status; an error body that is not valid JSON
                // makes the deserializer throw into the catch.
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<ForgotPasswordOTP>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return responseData;
        }

        public async Task<ChangePassword> SetNewPassword(ChangePassword details)
        {
            var url = Constants.baseUri + "/consumerAppChangePassword";
            ChangePassword responseData = null;
            var content = new StringContent(JsonConvert.SerializeObject(details), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<ChangePassword>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return responseData;
        }

        public async Task<ForgotPassword> ValidateUserName(string userName)
        {
            var url = Constants.baseUri + "/consumerAppForgotPassword";
            // Only UName is set, and a null userName is still posted as is.
            var details = new ForgotPassword { UName = userName };
            ForgotPassword responseData = null;
            var content = new StringContent(JsonConvert.SerializeObject(details), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<ForgotPassword>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return responseData;
        }

        #endregion
    }
}
