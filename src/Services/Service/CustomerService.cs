/*
 * Sends customer, address, wishlist, notification and login requests to a backend and turns the
 * replies into model objects. Each public method builds a request model, serializes it to JSON and
 * checks connectivity. It then posts with the single static HttpClient and deserializes the body
 * with Newtonsoft.Json. When the device is offline, the method sends the NO_INTERNET message
 * through MessagingCenter and throws into its own catch. That catch logs the error, so most
 * methods return null and the list methods return an empty collection. Only
 * GetCustomerValidationToken calls the partner API and adds credentials to the shared client's
 * default headers, clearing all default headers afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Jalvalia.Helpers;
using Jalvalia.Logger;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Xamarin.Forms;

namespace Jalvalia.Services.Service
{
	/// <summary>
	/// Holds no per-instance state: the client and the logger are static, so every instance shares
	/// them.
	/// </summary>
	public class CustomerService : ICustomerService
	{
		/// <summary>
		/// Sent as the client_id request header, only by GetCustomerValidationToken.
		/// </summary>
		const string client_id = "YOUR_CLIENT_ID";
		/// <summary>
		/// Sent as the secret request header, only by GetCustomerValidationToken, and never
		/// included in a JSON body.
		/// </summary>
		const string secret = "YOUR_CLIENT_SECRET";

		/// <summary>
		/// This client is shared by every method. A header change made in one call is seen by all
		/// calls running at the same time. The timeout is 20 minutes, set before the first request.
		/// </summary>
		static readonly HttpClient Client = new HttpClient { Timeout = new TimeSpan(0, 20, 0) };

        /// <summary>
        /// Created once during type initialization from the ILogManager resolved by
        /// DependencyService. Every catch block writes the exception source, message and stack
        /// trace to it, followed by a separator line.
        /// </summary>
        static ILogLogger logger = DependencyService.Get<ILogManager>().GetLog(@"C:\JalvaliaConsumerMobileApp\Zenletix\Jalvalia\Jalvalia\Services\Service\CustomerService.cs");

        /// <summary>
        /// Returns the parsed profile. It returns null when the device is offline, when any step
        /// throws, or when the body deserializes to null.
        /// </summary>
        public async Task<CustomerProfile> GetCustomerDetails(string customerGuid)
		{
			var url = Constants.baseUri + "/ConsumerAppCustomerProfileDetails";
			CustomerProfileDetails profileDetailsReq = new CustomerProfileDetails();
			// The server expects the customer GUID in the ContGuid field of the request body.
			profileDetailsReq.ContGuid = customerGuid;

			// Stays null unless deserialization completes, and that null is what callers see on
			// any failure.
			CustomerProfile profileDetailsResObject = null;
			// Serialization runs outside the try, so an exception here reaches the caller instead
			// of being logged.
			var stringContent = new StringContent(JsonConvert.SerializeObject(profileDetailsReq), Encoding.UTF8, "application/json");

			try
			{
                // The message lets subscribers react to the lost connection. The bare exception
                // skips the post and jumps to the catch, so the method logs and returns its
                // default.
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                // The HTTP status code is not checked. Any body that comes back goes to the
                // deserializer, and a body that is not valid JSON for the target type ends in the
                // catch.
                var profileDetailsHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = profileDetailsHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				// An empty body deserializes to null, which the method returns without an error.
				profileDetailsResObject = JsonConvert.DeserializeObject<CustomerProfile>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return profileDetailsResObject;
		}

		/// <summary>
		/// Takes no argument: the customer comes from the stored Settings.CustomerId, so it must be
		/// set before the call.
		/// </summary>
		public async Task<ObservableCollection<Wishlist>> GetUserWishlist()
		{
			var url = Constants.baseUri + "/ConsumerAppCustomerWishList";
			Wishlist wishlistRequestObject = new Wishlist();
			// The request sends AppName as 1 on every call.
			wishlistRequestObject.AppName = 1;
			wishlistRequestObject.CustomerGuId = Settings.CustomerId;

			// Created before the try so callers get an empty collection, never null, when the call
			// fails.
			ObservableCollection<Wishlist> wishlistResObject = new ObservableCollection<Wishlist>();

			var stringContent = new StringContent(JsonConvert.SerializeObject(wishlistRequestObject), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var wishlistHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = wishlistHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				// A null result, for example from an empty body, makes the foreach below throw.
				// The catch then leaves the collection empty.
				var filteredResponse = JsonConvert.DeserializeObject<List<Wishlist>>(responseString);

				foreach (Wishlist item in filteredResponse)
				{
					// Keeps an item when at least one of ProductCat or ProductItem has text. For
					// example, ProductCat empty and ProductItem "Pump" is kept, while both null or
					// empty is dropped.
					if (!String.IsNullOrEmpty(item.ProductCat) || !String.IsNullOrEmpty(item.ProductItem))
					{
						wishlistResObject.Add(item);
					}
				}
			}
			catch (Exception ex)
			{
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }

            return wishlistResObject;
        }

        /// <summary>
        /// Serializes the caller's Register object as it is and returns the server's Register
        /// reply, or null on failure.
        /// </summary>
        public async Task<Register> RegisterCustomer(Register customerDetails)
		{
			var url = Constants.baseUri + "/consumerAppRegisterCustomer";

			Register registerResObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(customerDetails), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var registerHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = registerHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				registerResObject = JsonConvert.DeserializeObject<Register>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return registerResObject;
		}

		/// <summary>
		/// Sends the profile changes and returns the server's parsed reply, or null on failure.
		/// </summary>
		public async Task<CustomerProfileUpdate> UpdateCustomerProfile(CustomerProfileUpdate customerProfile)
		{
			var url = Constants.baseUri + "/ConsumerAppProfileUpdate";
			// Only this request writes dates in the Microsoft JSON form \/Date(milliseconds)\/;
			// the other methods use Json.NET's default ISO 8601 dates. The response is still read
			// with default settings.
			JsonSerializerSettings jsonSettings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };
			CustomerProfileUpdate customerProfileResObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(customerProfile, jsonSettings), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var profileHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = profileHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				customerProfileResObject = JsonConvert.DeserializeObject<CustomerProfileUpdate>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return customerProfileResObject;
		}

		/// <summary>
		/// Returns the parsed Login reply, or null when offline or on any exception. The caller
		/// must inspect the reply to know whether the credentials were accepted.
		/// </summary>
		public async Task<Login> ValidateCustomer(string userName, string password)
		{
			var url = Constants.baseUri + "/consumerAppAuthenticateCustomer";
			Login loginReq = new Login();
			// Method, UName, Pwd and NewApk all go in the JSON body; the password is not sent in a
			// header.
			loginReq.Method = "CustomerLogin";
			loginReq.UName = userName;
			loginReq.Pwd = password;
			loginReq.NewApk = true;

			Login loginResObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(loginReq), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var customerLoginHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = customerLoginHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				loginResObject = JsonConvert.DeserializeObject<Login>(responseString);

			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return loginResObject;
		}

		/// <summary>
		/// Posts to partnerApiUri instead of baseUri. It is the only method that touches the shared
		/// client's default headers, so its headers also apply to any other request sent while it
		/// runs.
		/// </summary>
		public async Task<BuyOnlineRes> GetCustomerValidationToken(BuyOnlineReq customerDetails)
		{
			string url = Constants.partnerApiUri + "/crm/customer_data_post";

			BuyOnlineRes customerValidationRes = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(customerDetails), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                // Accept is reset before adding application/json so that repeated calls do not
                // collect duplicate Accept values.
                Client.DefaultRequestHeaders.Accept.Clear();
				Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				// DefaultRequestHeaders.Add appends values. The finally block's clear is what
				// stops a second call from adding a second client_id and secret.
				Client.DefaultRequestHeaders.Add("client_id", client_id);
				Client.DefaultRequestHeaders.Add("secret", secret);

				var buyOnlineHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = buyOnlineHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				customerValidationRes = JsonConvert.DeserializeObject<BuyOnlineRes>(responseString);

			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}
			finally
			{
				// Runs on success, on failure and on the offline path. It clears every default
				// header, including Accept, so later requests from the other methods go out
				// without them.
				Client.DefaultRequestHeaders.Clear();
			}

			return customerValidationRes;
		}

		/// <summary>
		/// Returns the notifications newest first as an ObservableCollection, or an empty
		/// collection on any failure.
		/// </summary>
		public async Task<ObservableCollection<Notification>> GetNotifications(Notification notificationReq)
		{
			var url = Constants.baseUri + "/ConsumerAppAlertsAndNotifications";

			ObservableCollection<Notification> notificationResList = new ObservableCollection<Notification>();
			var stringContent = new StringContent(JsonConvert.SerializeObject(notificationReq), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var notificationResHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = notificationResHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				// Sorts by QueryDate in descending order before copying. For example, items dated
				// A < B < C come out as C, B, A. A null list makes OrderByDescending throw, and
				// the result stays empty.
				var notificationResponse = JsonConvert.DeserializeObject<List<Notification>>(responseString).OrderByDescending(o => o.QueryDate).ToList();

				// The items are copied one by one because ObservableCollection is filled item by
				// item here rather than built from the sorted list.
				foreach (Notification item in notificationResponse)
				{
					notificationResList.Add(item);
				}

			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return notificationResList;
		}

		/// <summary>
		/// Forwards the caller's OTPValidation unchanged and returns the server's OTPValidation
		/// reply, or null on failure.
		/// </summary>
		public async Task<OTPValidation> ValidateSignUpOtp(OTPValidation otpValidationReq)
		{
			var url = Constants.baseUri + "/consumerAppValidatedOTP";

			OTPValidation otpValidation = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(otpValidationReq), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var otpValidationHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = otpValidationHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				otpValidation = JsonConvert.DeserializeObject<OTPValidation>(responseString);

			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return otpValidation;
		}

		/// <summary>
		/// Uses the same Login model as ValidateCustomer but sets only UName and NewApk. Method and
		/// Pwd keep their default values, and the request goes to AuthenticateOTP.
		/// </summary>
		public async Task<Login> ValidateCustomerOTP(string userName)
		{
			var url = Constants.baseUri + "/AuthenticateOTP";

			Login loginReq = new Login();
			loginReq.UName = userName;
			loginReq.NewApk = true;

			Login loginResObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(loginReq), Encoding.UTF8, "application/json");

			try
			{
				if (CheckConnection.DoINotHaveInternet())
				{
					MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
					throw new Exception();
				}

				var customerLoginHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = customerLoginHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				loginResObject = JsonConvert.DeserializeObject<Login>(responseString);

			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return loginResObject;
		}

		/// <summary>
		/// Posts the caller's feedback model and returns the server's CustomerFeedback reply, or
		/// null when offline or on failure.
		/// </summary>
		public async Task<CustomerFeedback> SendCustomerFeedback(CustomerFeedback custFeedbackReq)
		{
			var url = Constants.baseUri + "/PostFeedback";

			CustomerFeedback customerFeedbackRes = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(custFeedbackReq), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var customerFeedbackHttpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = customerFeedbackHttpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				customerFeedbackRes = JsonConvert.DeserializeObject<CustomerFeedback>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return customerFeedbackRes;
		}


		/// <summary>
		/// Serializes source as SOURCE and value as VALUE through ValidateUser's JSON names. It
		/// returns the opposite of the server's IfExisting flag.
		/// </summary>
		public async Task<bool> CheckMobileEmailUnique(int source, string value)
		{
			var url = Constants.baseUri + "/ConsumerAppValidateUser";

			ValidateUser requestObject = new ValidateUser();

			requestObject.Channel = source;
			// The same free-text field carries either a mobile number or an email, and the channel
			// number tells the server which one it is.
			requestObject.Value = value;

			ValidateUser responseObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(requestObject), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = httpResponse.Content;

				// by calling .Result you are performing a synchronous call
				var responseString = responseContent.ReadAsStringAsync().Result;

				responseObject = JsonConvert.DeserializeObject<ValidateUser>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			// IfExisting true means the value is already registered, so true here means the value
			// is free. For example, a server reply of IfExisting true gives false.
			return !responseObject.Status;
		}

		public async Task<ObservableCollection<Address>> GetCustomerAddresses(AddressListReq req)
		{
			var url = Constants.baseUri + "/ConsumerAppGetAddressList";

			// Filled only with addresses that pass the filter below, and empty when the call
			// fails.
			ObservableCollection<Address> responseObject = new ObservableCollection<Address>();
			var stringContent = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = httpResponse.Content;

				// This method and the three address methods after it await the read instead of
				// blocking on Result.
				var responseString = await responseContent.ReadAsStringAsync();

				// A null list, for example from an empty body, makes the loop throw, and the
				// method then returns the empty collection.
				var filteredResponse = JsonConvert.DeserializeObject<List<Address>>(responseString);

				foreach (Address item in filteredResponse)
				{
					// Only addresses with visible text are kept.
					if (!String.IsNullOrWhiteSpace(item.FullAddress))
					{
						responseObject.Add(item);
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return responseObject;
		}

		/// <summary>
		/// Returns the server's AddAddressResponse for the new address, or null when offline or on
		/// any exception.
		/// </summary>
		public async Task<AddAddressResponse> AddCustomerAddress(AddAddressReq req)
		{
			var url = Constants.baseUri + "/ConsumerAppAddNewAddress";

			AddAddressResponse responseObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = httpResponse.Content;

				var responseString = await responseContent.ReadAsStringAsync();

				responseObject = JsonConvert.DeserializeObject<AddAddressResponse>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return responseObject;
		}

		/// <summary>
		/// Posts to the ConsumerAppAddUpdateAddress endpoint and returns the parsed
		/// UpdateAddressResponse, or null on failure.
		/// </summary>
		public async Task<UpdateAddressResponse> UpdateCustomerAddress(UpdateAddressReq req)
		{
			var url = Constants.baseUri + "/ConsumerAppAddUpdateAddress";

			UpdateAddressResponse responseObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = httpResponse.Content;

				var responseString = await responseContent.ReadAsStringAsync();

				responseObject = JsonConvert.DeserializeObject<UpdateAddressResponse>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return responseObject;
		}

		/// <summary>
		/// Looks up one address described by AddressDetailsReq and returns its details, or null on
		/// failure.
		/// </summary>
		public async Task<AddressDetails> ViewCustomerAddress(AddressDetailsReq req)
		{
			var url = Constants.baseUri + "/ConsumerAppViewAddress";

			AddressDetails responseObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = httpResponse.Content;

				var responseString = await responseContent.ReadAsStringAsync();

				responseObject = JsonConvert.DeserializeObject<AddressDetails>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return responseObject;
		}

		/// <summary>
		/// Uses the same AddressDetailsReq type as ViewCustomerAddress but posts to the delete
		/// endpoint. It returns the server's DeleteAddressResponse, or null on failure.
		/// </summary>
		public async Task<DeleteAddressResponse> DeleteCustomerAddress(AddressDetailsReq req)
		{
			var url = Constants.baseUri + "/ConsumerAppDeleteAddress";

			DeleteAddressResponse responseObject = null;
			var stringContent = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");

			try
			{
                if (CheckConnection.DoINotHaveInternet())
                { 
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponse = await Client.PostAsync(url, stringContent);
				var responseContent = httpResponse.Content;

				var responseString = await responseContent.ReadAsStringAsync();

				responseObject = JsonConvert.DeserializeObject<DeleteAddressResponse>(responseString);
			}
			catch (Exception ex)
			{
				logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
			}

			return responseObject;
		}
	}

	/// <summary>
	/// Serves as both request and response for CheckMobileEmailUnique. The JsonProperty names map
	/// C# names to the wire names, so Channel is written as SOURCE and IfExisting is read into
	/// Status.
	/// </summary>
	public class ValidateUser
	{
		[JsonProperty("IfExisting")]
		public bool Status { get; set; }

		[JsonProperty("SOURCE")]
		public int Channel { get; set; }

		[JsonProperty("VALUE")]
		public string Value { get; set; }
	}
}
