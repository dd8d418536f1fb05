using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalvalia.Tests
{
    /// <summary>
    /// Customers made on the backend stand-in, each with its own mobile number and e-mail, for the
    /// jobs that start signed in.
    /// </summary>
    public class Customer
    {
        static readonly HttpClient Client = new HttpClient();
        static int next = new Random().Next(10000000, 80000000);

        public string Mobile { get; } = "9" + Interlocked.Increment(ref next).ToString("D9");
        public string Email => $"c{Mobile}@example.com";
        public string Password { get; set; } = "secret123";
        public string FirstName { get; } = "Asha";
        public string LastName { get; } = "Rao";
        public string Id { get; private set; }

        /// <summary>
        /// Signs up and validates the code, as the sign-up pages do.
        /// </summary>
        public static Customer Registered()
        {
            var customer = new Customer();
            var reply = Post("/consumerAppRegisterCustomer", new
            {
                Salutation = 1, FName = customer.FirstName, LName = customer.LastName, Mob = customer.Mobile, UName = customer.Email, Pwd = customer.Password
            });
            customer.Id = (string)Post("/consumerAppValidatedOTP", new { REC_ID = (string)reply["RecId"] })["CONT_ID"];
            return customer;
        }

        /// <summary>
        /// Adds an address at this pin code, as the address form does; returns its pin code id.
        /// </summary>
        public string AddAddress(string street, string pinCode)
        {
            var pin = Post("/ConsumerAppPinCodeMaster", new { PinCode = pinCode })[0];
            Post("/ConsumerAppAddNewAddress", new
            {
                ADDRESS_TYPE = 1, CUSTOMER_ID = Id, STREET1 = street, STATE_ID = pin["StateGuId"], DISTRICT_ID = pin["DISTRICT_ID"],
                CITY_ID = pin["CityGuId"], PINCODE_ID = pin["PinCodeGuId"]
            });
            return (string)pin["PinCodeGuId"];
        }

        /// <summary>
        /// Registers the product with this known serial number, as the registration form does.
        /// </summary>
        public void RegisterProduct(string serial)
        {
            var known = Post("/ConsumerAppValidateSerialNumber", new { ProductSerialNumber = serial });
            Post("/ConsumerAppProductRegistration", new
            {
                CustomerGUID = Id, ProductSerialNumber = serial, ProductCategory = known["ProductCategoryId"],
                ProductSubCategory = known["ProductSubCategoryId"], ProductLocation = 910590008, InvoiceNumber = "INV" + serial,
                InvoiceDate = "2026-11-02T00:00:00", PinCode = "411001", DealerPinCode = 411001
            });
        }

        /// <summary>
        /// A photo of this size, saved as a JPEG file, for the invoice and attachment pickers.
        /// </summary>
        public static string Photo(int width, int height)
        {
            var path = Path.Combine(Path.GetTempPath(), $"invoice-{Guid.NewGuid():N}.jpg");
            using (var bitmap = new SkiaSharp.SKBitmap(width, height))
            using (var image = SkiaSharp.SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 80))
                File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        /// <summary>
        /// Raises a service request for the registered product with this serial and an
        /// installation request for a split AC, at the customer's first address.
        /// </summary>
        public void RaiseRequests(string serial)
        {
            var address = (string)Post("/ConsumerAppGetAddressList", new { CONT_ID = Id })[0]["ADDRESS_ID"];
            var asset = Post("/ConsumerAppExisitingPurchases", new { CustomerGuId = Id }).First(p => (string)p["SerialNumber"] == serial);
            var serviceTypes = Client.GetStringAsync(Environment.GetEnvironmentVariable("JALVALIA_BASE_URI") + "/ConsumerAppCallSubTypeService").Result;
            Post("/ConsumerAppCreateServiceTicketNew", new
            {
                ContGuid = Id, Asset = asset["AssetId"], ProductSubCategory = asset["ProductSubcategoryId"],
                RequestType = JArray.Parse(serviceTypes)[0]["CallSubTypeId"], NatureOfComplaint = "Not cooling", AddressID = address
            });
            var known = Post("/ConsumerAppValidateSerialNumber", new { ProductSerialNumber = "JS15A00003" });
            var installationTypes = Client.GetStringAsync(Environment.GetEnvironmentVariable("JALVALIA_BASE_URI") + "/ConsumerAppCallSubTypeMaster").Result;
            Post("/consumerAppCreateWorkOrderForDemo", new
            {
                CustomerId = Id, IncidentType = JArray.Parse(installationTypes)[0]["CallSubTypeId"], StagingProductCategory = known["ProductCategoryId"],
                ProductSubCategory = known["ProductSubCategoryId"], ADDRESS_ID = address
            });
        }

        public static JToken Post(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = Client.PostAsync(Environment.GetEnvironmentVariable("JALVALIA_BASE_URI") + path, content).Result;
            return JToken.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// What the app keeps after this customer signs in, so a start shows Welcome.
        /// </summary>
        public void StoreSignIn(string dataFolder, string pinCode = "")
        {
            Directory.CreateDirectory(dataFolder);
            File.WriteAllText(Path.Combine(dataFolder, "properties.json"), JsonConvert.SerializeObject(new
            {
                UserName = Email, Password, CustomerId = Id, FirstName, LastName, MobileNumber = Mobile, PinCode = pinCode
            }));
        }
    }
}
