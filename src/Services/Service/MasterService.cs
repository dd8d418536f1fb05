/*
 * Fetches reference data from the backend for address and request forms: states, districts, cities
 * and pin codes, plus request sub-types, a feature flag and playlist data. Every method follows
 * one pattern. It builds a URL from Constants.baseUri and, when CheckConnection reports no
 * internet, broadcasts Constants.NO_INTERNET and leaves through the catch. Otherwise it sends a
 * GET or a JSON POST through a single static HttpClient and deserializes the body with
 * Newtonsoft.Json. Errors are logged and swallowed, so callers get a fallback value rather than an
 * exception. The fallback is null for lists and single objects, false for the flag, the caller's
 * own argument for the pin-code lookup, and an empty or partly filled collection for request
 * types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    public class MasterService : IMasterService
    {
        #region Declarations

        /// <summary>
        /// Created once, when the class is first used, and shared by all instances.
        /// </summary>
        private static readonly ILogLogger logger =
            DependencyService.Get<ILogManager>().GetLog();

        /// <summary>
        /// Static, so all instances and calls share one client; ForgotPasswordService holds its
        /// own.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        #endregion

        #region MethodImplementation

        public async Task<List<City>> GetAllCities()
        {
            // A plain GET with no filter in the request, unlike the city lookups below, which post
            // a state or district.
            var url = Constants.baseUri + "/ConsumerAppCityMasterUnfiltered";
            List<City> responseData = null;
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    // Throwing lands in the catch, so no request is made and the method returns
                    // null once the message has gone to subscribers.
                    throw new Exception();
                }

                var httpResponseMessage = await Client.GetAsync(url);
                // The body is deserialized whatever the HTTP status; non-JSON content throws into
                // the catch, while a body of JSON null leaves responseData null.
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<List<City>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            // A null list passes through as null rather than being replaced by an empty one.
            // Otherwise OrderBy sorts by Name with the default string comparer, keeps ties in
            // server order and puts null names first. For example, Pune, Agra, null comes back as
            // null, Agra, Pune.
            return responseData == null ? responseData : responseData.OrderBy(x => x.Name).ToList();
        }

        public async Task<List<PinCode>> GetAllPinCodes()
        {
            var url = Constants.baseUri + "/ConsumerAppGeoPinCode";
            List<PinCode> responseData = null;
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.GetAsync(url);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<List<PinCode>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            // Same null-or-sorted rule as GetAllCities; Name is compared as a string, so if names
            // hold digits, "110" sorts before "20".
            return responseData == null ? responseData : responseData.OrderBy(x => x.Name).ToList();
        }

        public async Task<List<State>> GetAllStates()
        {
            var url = Constants.baseUri + "/ConsumerAppStateMaster";
            List<State> responseData = null;
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.GetAsync(url);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<List<State>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            // Null when the request failed, otherwise sorted by Name as above.
            return responseData == null ? responseData : responseData.OrderBy(x => x.Name).ToList();
        }

        public async Task<List<City>> GetCitiesByDistrictGuid(Guid stateGuid, Guid districtGuid)
        {
            var url = Constants.baseUri + "/ConsumerAppCityMaster";
            // Both city lookups post a City to the same path. This one adds the district id as a
            // Guid string in the default 36-character hyphenated form, while GetCitiesByStateGuid
            // sends only the state.
            var sourceObj = new City
            {
                StateGuid = stateGuid,
                DistrictId = districtGuid.ToString()
            };
            List<City> responseData = null;
            // Serialized outside the try, so a failure here faults the task instead of being
            // logged and turned into null.
            var content = new StringContent(JsonConvert.SerializeObject(sourceObj), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<List<City>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            // Sorted by Name as in GetAllCities; an empty array from the server stays an empty
            // list, not null.
            return responseData == null ? responseData : responseData.OrderBy(o => o.Name).ToList();
        }

        public async Task<List<City>> GetCitiesByStateGuid(Guid stateGuid)
        {
            var url = Constants.baseUri + "/ConsumerAppCityMaster";
            // Only StateGuid is set here; the district is left at its default.
            var sourceObj = new City
            {
                StateGuid = stateGuid
            };
            List<City> responseData = null;
            var content = new StringContent(JsonConvert.SerializeObject(sourceObj), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<List<City>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return responseData == null ? responseData : responseData.OrderBy(o => o.Name).ToList();
        }

        public async Task<PinCode> GetCityAndStateByPinCode(PinCode pinCode)
        {
            var url = Constants.baseUri + "/ConsumerAppPinCodeMaster";
            PinCode responseData = null;
            // The caller's PinCode is posted as is and is also the fallback result.
            var content = new StringContent(JsonConvert.SerializeObject(pinCode), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                // The reply is read as a JSON array. SingleOrDefault gives null for an empty
                // array, so the input is returned, and one element becomes the result. Two or more
                // elements throw InvalidOperationException, and a JSON null body makes
                // SingleOrDefault throw ArgumentNullException; both are logged in the catch.
                responseData = JsonConvert.DeserializeObject<List<PinCode>>(res).SingleOrDefault();
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            // Falls back to the argument, so a failed or empty lookup returns the caller's own
            // object unchanged; the return value alone does not show whether the lookup succeeded.
            return responseData ?? pinCode;
        }

        public async Task<List<District>> GetDistrictsByStateGuid(Guid stateGuid)
        {
            var url = Constants.baseUri + "/ConsumerAppGetDistricts";
            // The state goes in a DistrictRequest as a Guid, not as a string as in the pin-code
            // filters.
            var districtReq = new DistrictRequest { StateId = stateGuid };

            List<District> responseData = null;
            var content = new StringContent(JsonConvert.SerializeObject(districtReq), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                // Awaited here where the other methods read with .Result; the string obtained is
                // the same.
                var res = await httpResponseMessage.Content.ReadAsStringAsync();
                responseData = JsonConvert.DeserializeObject<List<District>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return responseData == null ? responseData : responseData.OrderBy(o => o.Name).ToList();
        }

        public async Task<bool> GetFeatureInMaking()
        {
            var url = Constants.baseUri + "/FeatureInMaking";
            // Starts false, so no connection, a failed request or a body that is not a JSON
            // boolean all yield false.
            var responseData = false;
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.GetAsync(url);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                // Expects a bare JSON true or false as the whole body.
                responseData = JsonConvert.DeserializeObject<bool>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return responseData;
        }

        public async Task<List<PinCode>> GetPinCodesByCityGuid(Guid cityGuid)
        {
            var url = Constants.baseUri + "/ConsumerAppPinCodeFilter";
            // The three pin-code filters post to the same path and differ only in the body. This
            // one sends PinCodeByCity with CityGuid, the district filter sends PinCode with
            // DistrictId, and the state filter sends PinCodeByCity with StateGuId. Each Guid goes
            // as a string.
            var sourceObj = new PinCodeByCity
            {
                CityGuid = cityGuid.ToString()
            };
            List<PinCode> responseData = null;
            var content = new StringContent(JsonConvert.SerializeObject(sourceObj), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<List<PinCode>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return responseData == null ? responseData : responseData.OrderBy(o => o.Name).ToList();
        }

        public async Task<List<PinCode>> GetPinCodesByDistrictGuid(Guid districtGuid)
        {
            var url = Constants.baseUri + "/ConsumerAppPinCodeFilter";
            var sourceObj = new PinCode
            {
                DistrictId = districtGuid.ToString()
            };
            List<PinCode> responseData = null;
            var content = new StringContent(JsonConvert.SerializeObject(sourceObj), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<List<PinCode>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            // Null on failure, otherwise sorted by Name like the other pin-code lists.
            return responseData == null ? responseData : responseData.OrderBy(o => o.Name).ToList();
        }

        public async Task<List<PinCode>> GetPinCodesByStateGuid(Guid stateGuid)
        {
            var url = Constants.baseUri + "/ConsumerAppPinCodeFilter";
            var sourceObj = new PinCodeByCity
            {
                StateGuId = stateGuid.ToString()
            };
            List<PinCode> responseData = null;
            var content = new StringContent(JsonConvert.SerializeObject(sourceObj), Encoding.UTF8, "application/json");
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.PostAsync(url, content);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<List<PinCode>>(res);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return responseData == null ? responseData : responseData.OrderBy(o => o.Name).ToList();
        }


        public async Task<ObservableCollection<RequestType>> GetRequestTypesForInstallation()
        {
            var url = Constants.baseUri + "/ConsumerAppCallSubTypeMaster";
            // Created before the try so the method never returns null. A failure before the loops
            // leaves it empty, and one inside them returns what was added so far.
            var response = new ObservableCollection<RequestType>();
            List<RequestType> all = null;
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.GetAsync(url);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                all = JsonConvert.DeserializeObject<List<RequestType>>(res);
                // Sorted by CallSubTypeName from Z to A first; a JSON null body makes this call
                // throw, leaving the collection empty.
                all = all.OrderByDescending(x => x.CallSubTypeName).ToList();

                foreach (var item in all)
                {
                    // A lowercased substring match, so any name containing "pre" counts, not only
                    // a prefix: "Express" is held back along with "Pre-Install". For example,
                    // Repair, Pre-Install, Install sorted descending stays Repair, Pre-Install,
                    // Install. This loop adds Repair and Install, and Pre-Install is appended
                    // after them. A null name throws here and stops the list.
                    if (!item.CallSubTypeName.ToLower().Contains("pre"))
                        response.Add(item);
                }

                // Every "pre" entry is re-added at the end, in the same order; with no match none is.
                foreach (var item in all.FindAll(x => x.CallSubTypeName.ToLower().Contains("pre")))
                    response.Add(item);
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return response;
        }

        public async Task<ObservableCollection<RequestType>> GetRequestTypesForService()
        {
            var url = Constants.baseUri + "/ConsumerAppCallSubTypeService";
            // Never null: empty on any failure, including a JSON null body, which makes the sort
            // throw.
            var response = new ObservableCollection<RequestType>();
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.GetAsync(url);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                var all = JsonConvert.DeserializeObject<List<RequestType>>(res);
                // Sorted by CallSubTypeName descending with no "pre" partition, unlike the
                // installation list.
                all = all.OrderByDescending(x => x.CallSubTypeName).ToList();
                foreach (var item in all)
                {
                    response.Add(item);
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace +
                             "\n=====================================================\n\n");
            }

            return response;
        }


        public async Task<YouTubeApi> GetYouTubePlaylistsData()
        {
            var url = Constants.baseUri + "/YoutubeApi";
            // Stays null unless a response body deserializes, so the caller gets null both offline
            // and on errors.
            YouTubeApi responseData = null;

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var httpResponseMessage = await Client.GetAsync(url);
                var res = httpResponseMessage.Content.ReadAsStringAsync().Result;
                responseData = JsonConvert.DeserializeObject<YouTubeApi>(res);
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
