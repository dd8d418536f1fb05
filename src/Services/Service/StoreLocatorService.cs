/*
 * Finds stores for a state, and optionally a city and pincode, by posting a GeoLocator to the
 * ConsumerAppGeoLocator endpoint and copying the GeoLocator list in the reply into an
 * ObservableCollection. A single static HttpClient serves every call. Errors inside the request,
 * including having no connection, are logged rather than thrown, and the call returns whatever
 * stores were added, usually an empty collection.
 */
using Jalvalia.Helpers;
using Jalvalia.Logger;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Jalvalia.Services.Service
{
    public class StoreLocatorService : IStoreLocatorService
    {
        #region Logger
        private static ILogLogger logger = DependencyService.Get<ILogManager>().
            GetLog();
        #endregion

        #region HTTP INFO
        static readonly HttpClient Client = new HttpClient();
        #endregion

        public async Task<ObservableCollection<GeoLocator>> GetStoreLocations(State state, City city, PinCode pinCode)
        {
            string url = Constants.baseUri + "/ConsumerAppGeoLocator";

            // state is required: it is read before the try block, so a null state throws to the
            // caller and is not logged.
            GeoLocator request = new GeoLocator
            {
                State = state.Id.ToString(),
            };

            // City and pincode ids are set only when given; with default settings, unset fields go
            // out as JSON null.
            if (city != null)
            {
                request.City = city.Id.ToString();
            }


            if (pinCode != null)
            {
                request.PinCode = pinCode.Id.ToString();
            }


            var json = JsonConvert.SerializeObject(request);

            StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
            ObservableCollection<GeoLocator> stores = new ObservableCollection<GeoLocator>();

            try
            {
                // With no connection, the NO_INTERNET message is sent and the thrown exception
                // skips the post and lands in the catch, so the empty collection is returned.
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                var response = await Client.PostAsync(url, content);

                string jsonResult = response.Content.ReadAsStringAsync().Result;
                List<GeoLocator> result = JsonConvert.DeserializeObject<List<GeoLocator>>(jsonResult);
                foreach (var r in result) { stores.Add(r); }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }

            return stores;
        }
    }
}
