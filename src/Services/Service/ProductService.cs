/*
 * Wraps the product endpoints under Constants.baseUri. Every method follows the same sequence:
 * build the URL and a JSON body, check connectivity, send the request through one shared
 * HttpClient, deserialize with Json.NET, and sort lists before copying them into an
 * ObservableCollection. When offline, a NO_INTERNET message is sent through MessagingCenter, and
 * an exception is thrown to skip straight to the catch. Any failure is logged and swallowed: list
 * methods return an empty collection, and single-object methods return null. As a result, callers
 * see offline, error and empty results in the same way, apart from the message.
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
    public class ProductService : IProductService
    {

        #region Variables
        /// <summary>
        /// Resolved once through DependencyService when the class is first used, so an ILogManager
        /// must be registered by then.
        /// </summary>
        private static ILogLogger logger = DependencyService.Get<ILogManager>().GetLog();
        /// <summary>
        /// A single static client is reused by every call. Its 120-second timeout makes a slower
        /// request throw, and that failure is logged like any other.
        /// </summary>
        static HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(120) }; 
        #endregion

        #region Functions
        /// <summary>
        /// Posts the stored CustomerId and returns the customer's purchases sorted by InvoiceDate,
        /// newest first.
        /// </summary>
        public async Task<ObservableCollection<ExistingProducts>> GetCustomerProducts()
        {
            String url = Constants.baseUri + "/ConsumerAppExisitingPurchases";
            ObservableCollection<ExistingProducts> productList = new ObservableCollection<ExistingProducts>();

            ExisitingProductsReq model = new ExisitingProductsReq()
            {
                CustomerGuId = Settings.CustomerId
            };

            StringContent content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            try
            {
                // Some methods send NO_INTERNET with no argument and others with a string.
                // MessagingCenter treats these as separate messages, so a subscriber must use the
                // matching signature to receive each one.
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                // The status code is not checked here. An error body that is not a JSON array
                // fails to deserialize, and that failure ends in the catch.
                HttpResponseMessage res = await Client.PostAsync(url, content);
                var response = await res.Content.ReadAsStringAsync();

                // A body of JSON null gives a null list, and the query below then throws
                // ArgumentNullException, which also returns an empty collection.
                List<ExistingProducts> tempList = JsonConvert.DeserializeObject<List<ExistingProducts>>(response);

                var tempResult = from i in tempList
                                 orderby i.InvoiceDate descending
                                 select i;

                foreach (var obj in tempResult.ToList())
                {
                    productList.Add(obj);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return productList;
        }

        /// <summary>
        /// Calls the same endpoint as GetProductCategoriesSubCategories but reads the reply as
        /// ProductCategory items, sorted by Name.
        /// </summary>
        public async Task<ObservableCollection<ProductCategory>> GetProductCategories()
        {
            String url = Constants.baseUri + "/ConsumerAppProductCategorySubCategory";

            var productCategories = new ObservableCollection<ProductCategory>();

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object, string>(this, Constants.NO_INTERNET, "Need internet connectivity to fetch Product category!");
                    throw new Exception();
                }
                HttpResponseMessage res = await Client.GetAsync(url);
                var response = res.Content.ReadAsStringAsync().Result;

                List<ProductCategory> tempList = JsonConvert.DeserializeObject<List<ProductCategory>>(response);

                // OrderBy is stable, so items with equal names keep the order the server sent.
                var sortByName = tempList.OrderBy(x => x.Name);

                foreach (var obj in sortByName.ToList())
                {
                    productCategories.Add(obj);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return productCategories;
        }

        /// <summary>
        /// Shares its URL with GetProductCategories and sorts by ProductCategorySubCategoryName.
        /// </summary>
        public async Task<ObservableCollection<ProductCategorySubCategory>> GetProductCategoriesSubCategories()
        {
            String url = Constants.baseUri + "/ConsumerAppProductCategorySubCategory";

            var productCategories = new ObservableCollection<ProductCategorySubCategory>();

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object, string>(this, Constants.NO_INTERNET, "Need internet connectivity to fetch product sub category!");
                    throw new Exception();
                }
                HttpResponseMessage res = await Client.GetAsync(url);
                var response = res.Content.ReadAsStringAsync().Result;

                List<ProductCategorySubCategory> tempList = JsonConvert.DeserializeObject<List<ProductCategorySubCategory>>(response);

                var sortbyName = tempList.OrderBy(x => x.ProductCategorySubCategoryName);

                foreach (var obj in sortbyName.ToList())
                {
                    productCategories.Add(obj);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return productCategories;
        }

        /// <summary>
        /// The given ProductMaster is serialized whole as the request filter. The returned masters
        /// are sorted by Name.
        /// </summary>
        public async Task<ObservableCollection<ProductMaster>> GetProductMasters(ProductMaster productMaster)
        {
            String url = Constants.baseUri + "/GetProductMaster";

            StringContent content = new StringContent(JsonConvert.SerializeObject(productMaster), Encoding.UTF8, "application/json");
            var productMasters = new ObservableCollection<ProductMaster>();

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }
                HttpResponseMessage res = await Client.PostAsync(url, content);
                var response = res.Content.ReadAsStringAsync().Result;

                List<ProductMaster> tempList = JsonConvert.DeserializeObject<List<ProductMaster>>(response);

                var sortbyName = tempList.OrderBy(x => x.Name);

                foreach (var obj in sortbyName.ToList())
                {
                    productMasters.Add(obj);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return productMasters;
        }

        /// <summary>
        /// Sends a body with only ProductSerialNumber set. Null is returned when offline, on a
        /// non-success status, or on a parse failure.
        /// </summary>
        public async Task<SerialNumberValidity> GetProductSerialNumberValidity(string serialNumber)
        {
            String url = Constants.baseUri + "/ConsumerAppValidateSerialNumber";

            SerialNumberValidity responseData = null;

            SerialNumberValidity model = new SerialNumberValidity()
            {
                ProductSerialNumber = serialNumber
            };

            StringContent content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object, string>(this, Constants.NO_INTERNET, "Need internet connectivity to fetch the serial number record!");
                    throw new Exception();
                }

                HttpResponseMessage res = await Client.PostAsync(url, content);
                // Turns any non-2xx status into an HttpRequestException, so the method returns
                // null instead of parsing an error body.
                res.EnsureSuccessStatusCode();

                var response = await res.Content.ReadAsStringAsync();

                responseData = JsonConvert.DeserializeObject<SerialNumberValidity>(response);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return responseData;
        }

        /// <summary>
        /// Posts the given ProductSubCategory as the filter and returns the matches sorted by Name.
        /// </summary>
        public async Task<ObservableCollection<ProductSubCategory>> GetProductSubCategories(ProductSubCategory productSubCategory)
        {
            String url = Constants.baseUri + "/GetProductSubCategory";
            StringContent content = new StringContent(JsonConvert.SerializeObject(productSubCategory), Encoding.UTF8, "application/json");
            var productSubCategories = new ObservableCollection<ProductSubCategory>();

            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }
                HttpResponseMessage res = await Client.PostAsync(url, content);
                var response = res.Content.ReadAsStringAsync().Result;
                List<ProductSubCategory> tempList = JsonConvert.DeserializeObject<List<ProductSubCategory>>(response);
                var sortedbyName = tempList.OrderBy(x => x.Name);

                foreach (var obj in sortedbyName.ToList())
                {
                    productSubCategories.Add(obj);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return productSubCategories;
        }

        /// <summary>
        /// Posts the registration details and returns the Product the server sends back. A null
        /// result means offline, a non-success status, or a failure.
        /// </summary>
        public async Task<Product> RegisterProduct(Product productDetails)
        {
            String url = Constants.baseUri + "/ConsumerAppProductRegistration";
            StringContent content = new StringContent(JsonConvert.SerializeObject(productDetails), Encoding.UTF8, "application/json");

            Product responseData = null;
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    MessagingCenter.Send<Object>(this, Constants.NO_INTERNET);
                    throw new Exception();
                }

                HttpResponseMessage res = await Client.PostAsync(url, content);
                res.EnsureSuccessStatusCode();

                var response = res.Content.ReadAsStringAsync().Result;

                responseData = JsonConvert.DeserializeObject<Product>(response);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return responseData;

        } 
        #endregion

    }
}
