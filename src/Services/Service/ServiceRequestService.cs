/*
 * Sends service-ticket requests to the backend using the same sequence as the other services. It
 * checks connectivity and sends NO_INTERNET before throwing when offline, then posts JSON through
 * a shared static HttpClient and deserializes the reply. Failures are logged and swallowed. The
 * two create methods return null in that case, and the history method returns an empty collection.
 * History entries come back newest first, skipping those that name neither a product item nor a
 * category.
 */
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Jalvalia.Helpers;
using Jalvalia.Logger;
using Xamarin.Forms;

namespace Jalvalia.Services.Service
{
    public class ServiceRequestService : IServiceRequestService
    {
        #region Variables
        private static ILogLogger logger = DependencyService.Get<ILogManager>().GetLog();
        /// <summary>
        /// Uses HttpClient's default timeout, since none is set here, and is shared by all three
        /// methods.
        /// </summary>
        static HttpClient Client = new HttpClient(); 
        #endregion

        #region Functions
        /// <summary>
        /// Posts a demo request and returns the server's reply as an InstallationDemoRequest. The
        /// status code is not checked, so only transport or parse failures give null.
        /// </summary>
        public async Task<InstallationDemoRequest> CreateInstallationDemoRequest(InstallationDemoRequest request)
        {
            String url = Constants.baseUri + "/consumerAppCreateWorkOrderForDemo";

            InstallationDemoRequest responseData = null;
            StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                HttpResponseMessage res = await Client.PostAsync(url, content);

                var response = res.Content.ReadAsStringAsync().Result;

                responseData = JsonConvert.DeserializeObject<InstallationDemoRequest>(response);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return responseData;
        }

        /// <summary>
        /// Posts a ServiceTicketNew and reads the reply as a ServiceTicketResponse. The status code
        /// is not checked here either.
        /// </summary>
        public async Task<ServiceTicketResponse> CreateServiceRequest(ServiceTicketNew request)
        {
            String url = Constants.baseUri + "/ConsumerAppCreateServiceTicketNew";

            ServiceTicketResponse responseData = null;
            StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                HttpResponseMessage res = await Client.PostAsync(url, content);

                var response = res.Content.ReadAsStringAsync().Result;

                responseData = JsonConvert.DeserializeObject<ServiceTicketResponse>(response);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return responseData;
        }

        /// <summary>
        /// Sends the customer id in the same body shape that GetCustomerProducts uses. Entries are
        /// sorted by RaisedOn, newest first.
        /// </summary>
        public async Task<ObservableCollection<ServiceRequestHistory>> GetServiceRequestHistories()
        {
            string url = $"{Constants.baseUri}/ConsumerAppExistingServices";
            ObservableCollection<ServiceRequestHistory> requestHistories = new ObservableCollection<ServiceRequestHistory>();

            ExisitingProductsReq model = new ExisitingProductsReq()
            {
                CustomerGuId = Settings.CustomerId
            };

            StringContent content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                HttpResponseMessage res = await Client.PostAsync(url, content);
                var response = res.Content.ReadAsStringAsync().Result;

                List<ServiceRequestHistory> tempList = JsonConvert.DeserializeObject<List<ServiceRequestHistory>>(response);
                var ordered = from i in tempList
                              orderby i.RaisedOn descending
                              select i;

                foreach (var obj in ordered.ToList())
                {
                    // Keeps an entry when at least one of ProductItem and ProductCategory is
                    // non-empty. For example, an entry with ProductItem "" and ProductCategory
                    // null is dropped.
                    if (!string.IsNullOrEmpty(obj.ProductItem) || !string.IsNullOrEmpty(obj.ProductCategory))
                        requestHistories.Add(obj);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return requestHistories;
        } 
        #endregion
    }
}
