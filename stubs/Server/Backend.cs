// Stand-in for the app's backend (the paths under Constants.baseUri), the partner shop's token API
// (/crm/customer_data_post) and the YouTube Data API's playlistItems list (/youtube/v3). Request
// keys are read without regard to case; replies use the keys the app's models read.
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Jalvalia.Server;

public static class Backend
{
    const string ZeroGuid = "00000000-0000-0000-0000-000000000000";

    /// <summary>
    /// Builds the server on the given address (loopback; port 0 picks a free one) with its state
    /// seeded from seed.json.
    /// </summary>
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        Map(app, new State(seed));
        return app;
    }

    static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");

    static string Text(JObject body, string key)
    {
        var token = body.GetValue(key, StringComparison.OrdinalIgnoreCase);
        return token == null || token.Type == JTokenType.Null ? null : token.ToString();
    }

    static bool IsSet(string id) => !string.IsNullOrWhiteSpace(id) && id != ZeroGuid;

    /// <summary>POST handlers get the JSON body; every call holds the state's lock.</summary>
    static void Post(WebApplication app, string path, State state, Func<JObject, object> handler) =>
        app.MapPost(path, async (HttpRequest request) =>
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            var body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
            lock (state.Gate)
                return Json(handler(body));
        });

    static void Get(WebApplication app, string path, State state, Func<object> handler) =>
        app.MapGet(path, () => { lock (state.Gate) return Json(handler()); });

    static void Map(WebApplication app, State s)
    {
        MapCustomers(app, s);
        MapAddresses(app, s);
        MapGeography(app, s);
        MapProducts(app, s);
        MapServiceRequests(app, s);
        MapOthers(app, s);
    }

    /// <summary>
    /// A sign-in's answer: the customer as the profile shows it, with UName the e-mail, and PinCode
    /// the first address's pin code id, which is empty exactly while the customer has no address.
    /// </summary>
    static object LoginReply(State s, Customer c, string otp, bool withPassword) => new
    {
        ContGuid = c.ContGuid, UName = c.Email, Pwd = withPassword ? c.Pwd : null, Method = "CustomerLogin",
        status = true, IfValidated = true, FirstName = c.FName, LastName = c.LName, MobileNumber = c.Mob,
        PinCode = s.Addresses.FirstOrDefault(a => a.CustomerId == c.ContGuid)?.Pin.Id ?? "", OTP = otp, ERROR_CODE = 0, NewAPK = true
    };

    static object LoginRefused(string userName) => new { UName = userName, status = false, IfValidated = false, ERROR_CODE = 1, NewAPK = true };

    static void MapCustomers(WebApplication app, State s)
    {
        Post(app, "/consumerAppAuthenticateCustomer", s, body =>
        {
            var c = s.CustomerByUserName(Text(body, "UName"));
            return c != null && c.Pwd == Text(body, "Pwd") ? LoginReply(s, c, null, true) : LoginRefused(Text(body, "UName"));
        });

        Post(app, "/AuthenticateOTP", s, body =>
        {
            var c = s.CustomerByUserName(Text(body, "UName"));
            return c == null ? LoginRefused(Text(body, "UName")) : LoginReply(s, c, s.NewOtp(c.Mob), false);
        });

        Post(app, "/consumerAppRegisterCustomer", s, body =>
        {
            var signUp = new PendingSignUp
            {
                Salutation = (int?)body.GetValue("Salutation", StringComparison.OrdinalIgnoreCase) ?? 1,
                FName = Text(body, "FName"), LName = Text(body, "LName"), Mob = Text(body, "Mob")?.Trim(),
                UName = Text(body, "UName")?.Trim(), Pwd = Text(body, "Pwd")
            };
            string error = null;
            if (string.IsNullOrWhiteSpace(signUp.FName) || signUp.Mob?.Length != 10 || !signUp.Mob.All(char.IsDigit)
                || string.IsNullOrWhiteSpace(signUp.UName) || !signUp.UName.Contains('@') || string.IsNullOrEmpty(signUp.Pwd))
                error = "Name, a 10-digit mobile number, e-mail and password are required.";
            else if (s.CustomerByUserName(signUp.Mob) != null || s.CustomerByUserName(signUp.UName) != null)
                error = "The given mobile number/email id is already registered!";
            if (error != null)
                return new { signUp.Salutation, signUp.FName, signUp.LName, signUp.Mob, signUp.UName, status = false, ErrDesc = error };

            // Signing up again before the code is validated resends the same code for the same record.
            var pending = s.Pending.FirstOrDefault(p => State.Same(p.Mob, signUp.Mob) || State.Same(p.UName, signUp.UName));
            if (pending == null)
            {
                pending = new PendingSignUp { RecId = Guid.NewGuid().ToString(), Otp = s.NewOtp(signUp.Mob) };
                s.Pending.Add(pending);
            }
            else
                Console.WriteLine($"[sms] to {signUp.Mob}: {pending.Otp} is your Jalvalia one-time code.");
            (pending.Salutation, pending.FName, pending.LName, pending.Mob, pending.UName, pending.Pwd) =
                (signUp.Salutation, signUp.FName, signUp.LName, signUp.Mob, signUp.UName, signUp.Pwd);
            return new { pending.Salutation, pending.FName, pending.LName, pending.Mob, pending.UName, pending.Pwd, status = true, pending.RecId, OTP = pending.Otp };
        });

        Post(app, "/consumerAppValidatedOTP", s, body =>
        {
            var pending = s.Pending.FirstOrDefault(p => State.Same(p.RecId, Text(body, "REC_ID")));
            if (pending == null || s.CustomerByUserName(pending.Mob) != null || s.CustomerByUserName(pending.UName) != null)
                return new { CONT_ID = (string)null, REC_ID = Text(body, "REC_ID"), STATUS = false, STATUS_DESC = "NOT VALIDATED" };
            s.Pending.Remove(pending);
            var c = new Customer
            {
                ContGuid = Guid.NewGuid().ToString(), Salutation = pending.Salutation, FName = pending.FName, LName = pending.LName,
                Mob = pending.Mob, Email = pending.UName, Pwd = pending.Pwd, Wishlist = s.Seed.Wishlist.ToList()
            };
            s.Customers.Add(c);
            return new { CONT_ID = c.ContGuid, REC_ID = pending.RecId, STATUS = true, STATUS_DESC = "VALIDATED" };
        });

        Post(app, "/ConsumerAppValidateUser", s, body =>
        {
            var source = (int?)body.GetValue("SOURCE", StringComparison.OrdinalIgnoreCase) ?? 0;
            var value = Text(body, "VALUE");
            var existing = s.Customers.Any(c => State.Same(source == 1 ? c.Email : c.Mob, value));
            return new { IfExisting = existing, SOURCE = source, VALUE = value };
        });

        Post(app, "/ConsumerAppCustomerProfileDetails", s, body =>
        {
            var c = s.CustomerById(Text(body, "ContactGuId"));
            return c == null ? null : new
            {
                Email = c.Email, FName = c.FName, LName = c.LName, ContactGuId = c.ContGuid, Mob = c.Mob, Salutation = c.Salutation,
                Date_of_Birth = c.Dob, Date_of_Anniversary = c.Doa, Alternate_Mob = c.AlternateMob
            };
        });

        Post(app, "/ConsumerAppProfileUpdate", s, body =>
        {
            var c = s.CustomerById(Text(body, "ContactGuId"));
            var email = Text(body, "UName")?.Trim();
            var mob = Text(body, "Mob")?.Trim();
            string error = null;
            if (c == null)
                error = "Unknown customer.";
            else if (string.IsNullOrWhiteSpace(Text(body, "FName")) || string.IsNullOrEmpty(mob))
                error = "First name and mobile number are required.";
            else if (s.Customers.Any(o => o != c && (State.Same(o.Mob, mob) || !string.IsNullOrEmpty(email) && State.Same(o.Email, email))))
                error = "The mobile number or email is registered to another customer.";
            if (error != null)
                return new { ContactGuId = Text(body, "ContactGuId"), status = false, ErrDesc = error };

            c.FName = Text(body, "FName");
            c.LName = Text(body, "LName");
            c.Mob = mob;
            if (!string.IsNullOrEmpty(email))
                c.Email = email;
            c.AlternateMob = Text(body, "Alternate_Mob");
            c.Salutation = (int?)body.GetValue("Salutation", StringComparison.OrdinalIgnoreCase) ?? c.Salutation;
            c.Dob = ProfileDate(Text(body, "Date_of_Birth"));
            c.Doa = ProfileDate(Text(body, "Date_of_Anniversary"));
            if (!string.IsNullOrEmpty(Text(body, "Pwd")))
                c.Pwd = Text(body, "Pwd");
            return new { ContactGuId = c.ContGuid, FName = c.FName, LName = c.LName, UName = c.Email, Mob = c.Mob, status = true };
        });

        Post(app, "/consumerAppForgotPassword", s, body =>
        {
            var c = s.CustomerByUserName(Text(body, "UName"));
            return new { ContGuid = c?.ContGuid, ERROR_CODE = c == null ? 1 : 0, UName = Text(body, "UName"), status = c != null, IfValid = c != null };
        });

        // One reset code per customer, sent again on every channel and resend until it is used.
        Post(app, "/consumerAppForgotPasswordOTP", s, body =>
        {
            var c = s.CustomerById(Text(body, "CONT_GUID"));
            var channel = (int?)body.GetValue("CHANNEL", StringComparison.OrdinalIgnoreCase) ?? 0;
            if (c != null)
            {
                c.ResetOtp ??= s.NewOtp(c.Mob);
                Console.WriteLine($"[{(channel == 1 ? "e-mail" : "sms")}] to {(channel == 1 ? c.Email : c.Mob)}: {c.ResetOtp} is your Jalvalia password reset code.");
            }
            return new { CHANNEL = channel, CONT_GUID = c?.ContGuid, OTP = c?.ResetOtp, NewAPK = true };
        });

        Post(app, "/consumerAppChangePassword", s, body =>
        {
            var c = s.CustomerByUserName(Text(body, "UName"));
            var password = Text(body, "Pwd") ?? "";
            var ok = c?.ResetOtp != null && password.Length >= 8 && password.Length <= 12
                && password.All(char.IsLetterOrDigit) && password.Any(char.IsLetter) && password.Any(char.IsDigit);
            if (ok)
                (c.Pwd, c.ResetOtp) = (password, null);
            return new { Method = "ChangePassword", UName = Text(body, "UName"), status = ok };
        });
    }

    /// <summary>The app sends profile dates as "dd/MM/yyyy HH:mm:ss", or null for none.</summary>
    static DateTime ProfileDate(string text) =>
        DateTime.TryParseExact(text, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue;

    static void MapAddresses(WebApplication app, State s)
    {
        // The pin code decides the rest; the state, district and city sent must be its own.
        PinCode CheckedPin(JObject body)
        {
            var pin = s.PinOf(Text(body, "PINCODE_ID"));
            var city = pin == null ? null : s.CityOf(pin.CityId);
            return city != null && State.Same(city.Id, Text(body, "CITY_ID")) && State.Same(city.DistrictId, Text(body, "DISTRICT_ID"))
                && State.Same(s.DistrictOfCity(city).StateId, Text(body, "STATE_ID")) ? pin : null;
        }

        Post(app, "/ConsumerAppGetAddressList", s, body =>
            s.Addresses.Where(a => State.Same(a.CustomerId, Text(body, "CONT_ID")))
                .Select(a => new { ADDRESS_ID = a.Id, ADD_TYPE = "1", FULL_ADDRESS = s.FullAddress(a) }).ToList());

        Post(app, "/ConsumerAppAddNewAddress", s, body =>
        {
            var customer = s.CustomerById(Text(body, "CUSTOMER_ID"));
            var pin = CheckedPin(body);
            if (customer == null || pin == null || string.IsNullOrWhiteSpace(Text(body, "STREET1")))
                return new { ADDRESS_ID = "", STATUS = "FAILED" };
            var address = new AddressRecord
            {
                Id = Guid.NewGuid().ToString(), CustomerId = customer.ContGuid, Street1 = Text(body, "STREET1"), Street2 = Text(body, "STREET2"), Pin = pin
            };
            s.Addresses.Add(address);
            return new { ADDRESS_ID = address.Id, STATUS = "SUCCESS" };
        });

        Post(app, "/ConsumerAppAddUpdateAddress", s, body =>
        {
            var address = s.Addresses.FirstOrDefault(a => State.Same(a.Id, Text(body, "ADDRESS_ID")));
            var pin = CheckedPin(body);
            if (address == null || pin == null || string.IsNullOrWhiteSpace(Text(body, "STREET1")))
                return new { STATUS = "FAILED", MESSAGE = "The address could not be changed." };
            (address.Street1, address.Street2, address.Pin) = (Text(body, "STREET1"), Text(body, "STREET2"), pin);
            return new { STATUS = "SUCCESS", MESSAGE = "The address has been changed." };
        });

        Post(app, "/ConsumerAppViewAddress", s, body =>
        {
            var address = s.Addresses.FirstOrDefault(a => State.Same(a.Id, Text(body, "ADDRESS_ID")));
            if (address == null)
                return null;
            var city = s.CityOf(address.Pin.CityId);
            var district = s.DistrictOfCity(city);
            var state = s.StateOf(district.StateId);
            return new
            {
                ADD_TYPE = "1", STREET1 = address.Street1, STREET2 = address.Street2, STATE_ID = state.Id, STATE_NAME = state.Name,
                DISTRICT_ID = district.Id, DISTRICT_NAME = district.Name, CITY_ID = city.Id, CITY_NAME = city.Name,
                PINCODE_ID = address.Pin.Id, PINCODE_NAME = address.Pin.Code
            };
        });

        Post(app, "/ConsumerAppDeleteAddress", s, body =>
        {
            var removed = s.Addresses.RemoveAll(a => State.Same(a.Id, Text(body, "ADDRESS_ID"))) > 0;
            return new { STATUS = removed, DESC = removed ? "The address has been deleted." : "No such address." };
        });
    }

    static object CityReply(State s, City c)
    {
        var district = s.DistrictOfCity(c);
        var state = s.StateOf(district.StateId);
        return new { CityGuId = c.Id, CityNames = c.Name, StateGuId = state.Id, StateName = state.Name, DISTRICT_ID = district.Id, DISTRICT_NAME = district.Name };
    }

    static object PinReply(State s, PinCode p)
    {
        var city = s.CityOf(p.CityId);
        var district = s.DistrictOfCity(city);
        var state = s.StateOf(district.StateId);
        return new
        {
            PinCodeGuId = p.Id, PinCodesName = p.Code, CityGuId = city.Id, CityName = city.Name, StateGuId = state.Id, StateName = state.Name,
            PinCode = p.Code, IsValid = true, DISTRICT_ID = district.Id, DISTRICT_NAME = district.Name
        };
    }

    static void MapGeography(WebApplication app, State s)
    {
        Get(app, "/ConsumerAppStateMaster", s, () => s.Seed.States.Select(st => new { st.Id, st.Name }).ToList());

        Post(app, "/ConsumerAppGetDistricts", s, body =>
            s.Seed.Districts.Where(d => State.Same(d.StateId, Text(body, "STATE_ID"))).Select(d => new { DISTRICT_ID = d.Id, DISTRICT_NAME = d.Name }).ToList());

        Get(app, "/ConsumerAppCityMasterUnfiltered", s, () => s.Seed.Cities.Select(c => CityReply(s, c)).ToList());

        // By district when one is given, else by state.
        Post(app, "/ConsumerAppCityMaster", s, body =>
        {
            var district = Text(body, "DISTRICT_ID");
            return s.Seed.Cities.Where(c => IsSet(district) ? State.Same(c.DistrictId, district) : State.Same(s.DistrictOfCity(c).StateId, Text(body, "StateGuId")))
                .Select(c => CityReply(s, c)).ToList();
        });

        Get(app, "/ConsumerAppGeoPinCode", s, () => s.Seed.PinCodes.Select(p => PinReply(s, p)).ToList());

        // By city, else district, else state: whichever the body sets.
        Post(app, "/ConsumerAppPinCodeFilter", s, body =>
        {
            var (city, district, state) = (Text(body, "CityGuId"), Text(body, "DISTRICT_ID"), Text(body, "StateGuId"));
            return s.Seed.PinCodes.Where(p =>
            {
                var c = s.CityOf(p.CityId);
                return IsSet(city) ? State.Same(c.Id, city)
                    : IsSet(district) ? State.Same(c.DistrictId, district)
                    : State.Same(s.DistrictOfCity(c).StateId, state);
            }).Select(p => PinReply(s, p)).ToList();
        });

        Post(app, "/ConsumerAppPinCodeMaster", s, body =>
        {
            var pin = s.PinByCode(Text(body, "PinCode") ?? Text(body, "PinCodesName"));
            return pin == null ? new List<object>() : new List<object> { PinReply(s, pin) };
        });
    }

    static object ProductReply(State s, Asset a) => new
    {
        a.AssetId, ProductCategory = a.Category.Name, ProductSubCategory = a.SubCategory.Name, ProductSubcategoryId = a.SubCategory.MapId,
        ProductItem = a.ProductItem, a.SerialNumber, a.InvoiceNumber, a.InvoiceDate, Description = a.Product?.Description ?? "",
        WarrantyDate = a.InvoiceDate.AddYears(1), Scheme = "Standard warranty (1 year)", ProductLocation = a.Location, Status = "Registered"
    };

    static void MapProducts(WebApplication app, State s)
    {
        Get(app, "/ConsumerAppProductCategorySubCategory", s, () => s.Seed.ProductCategories.Select(c => new { c.Id, c.Name }).ToList());

        Post(app, "/GetProductSubCategory", s, body =>
            s.Seed.ProductSubCategories.Where(sc => State.Same(sc.Id, Text(body, "Id"))).Select(sc => new { sc.Id, sc.SubId, sc.MapId, sc.Name }).ToList());

        Post(app, "/GetProductMaster", s, body =>
            s.Seed.ProductMasters.Where(p => State.Same(p.SubCategorySubId, Text(body, "Id"))).Select(p => new { p.Id, p.SubId, p.Name }).ToList());

        Post(app, "/ConsumerAppValidateSerialNumber", s, body =>
        {
            var serial = Text(body, "ProductSerialNumber")?.Trim();
            if (s.Assets.Any(a => State.Same(a.SerialNumber, serial)))
                return new { ProductSerialNumber = serial, Message = "SERIAL NUMBER ALREADY EXISTS" };
            var product = s.ProductOfSerial(serial);
            if (product == null)
                return new { ProductSerialNumber = serial, Message = "SERIAL NUMBER NOT FOUND" };
            var sub = s.SubCategoryOf(product);
            return (object)new
            {
                ProductSerialNumber = serial, Message = "SERIAL NUMBER FOUND", ProductCategoryId = sub.Id, ProductCategory = s.Category(sub.Id).Name,
                ProductSubCategoryId = sub.MapId, ProductSubCategory = sub.Name, ProductId = product.Id, ProductName = product.Name
            };
        });

        Post(app, "/ConsumerAppProductRegistration", s, body =>
        {
            var customer = s.CustomerById(Text(body, "CustomerGUID"));
            var serial = Text(body, "ProductSerialNumber")?.Trim();
            var category = s.Category(Text(body, "ProductCategory"));
            var sub = s.SubCategoryByMapId(Text(body, "ProductSubCategory"));
            // A product code picks the product; else a known serial brings its own; else only the
            // category and sub-category picked by hand are known.
            var code = Text(body, "ProductCode");
            var product = code != null ? s.Seed.ProductMasters.FirstOrDefault(p => State.Same(p.SubId, code)) : s.ProductOfSerial(serial);
            var locationIndex = ((int?)body.GetValue("ProductLocation", StringComparison.OrdinalIgnoreCase) ?? 0) - State.FirstLocationCode;
            DateTime.TryParse(Text(body, "InvoiceDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var invoiceDate);

            string error = null;
            if (customer == null) error = "Unknown customer.";
            else if (string.IsNullOrEmpty(serial)) error = "The serial number is required.";
            else if (s.Assets.Any(a => State.Same(a.SerialNumber, serial))) error = "This serial number is already registered.";
            else if (category == null || sub == null || sub.Id != category.Id || code != null && product == null
                || product != null && s.SubCategoryOf(product) != sub)
                error = "The product does not match its category and sub-category.";
            else if (string.IsNullOrWhiteSpace(Text(body, "InvoiceNumber")) || invoiceDate == default) error = "The invoice number and date are required.";
            else if (locationIndex < 0 || locationIndex >= State.Locations.Length) error = "Unknown product location.";
            else if (s.PinByCode(Text(body, "PinCode")) == null) error = "Unknown dealer pin code.";
            if (error != null)
                return new { ProductSerialNumber = serial, status = false, ErrDesc = error };

            s.Assets.Add(new Asset
            {
                AssetId = Guid.NewGuid().ToString(), CustomerId = customer.ContGuid, SerialNumber = serial, Category = category, SubCategory = sub,
                Product = product, InvoiceNumber = Text(body, "InvoiceNumber"), InvoiceDate = invoiceDate,
                Location = State.Locations[locationIndex], PurchasedFrom = Text(body, "PurchasedFrom")
            });
            return new { ProductSerialNumber = serial, status = true, ErrDesc = "" };
        });

        Post(app, "/ConsumerAppExisitingPurchases", s, body =>
            s.Assets.Where(a => State.Same(a.CustomerId, Text(body, "CustomerGuId"))).Select(a => ProductReply(s, a)).ToList());
    }

    static void MapServiceRequests(WebApplication app, State s)
    {
        AddressRecord AddressOf(Customer c, string id) => c == null ? null : s.Addresses.FirstOrDefault(a => State.Same(a.Id, id) && a.CustomerId == c.ContGuid);

        Post(app, "/ConsumerAppCreateServiceTicketNew", s, body =>
        {
            var customer = s.CustomerById(Text(body, "ContGuid"));
            var asset = s.Assets.FirstOrDefault(a => State.Same(a.AssetId, Text(body, "Asset")) && a.CustomerId == customer?.ContGuid);
            var type = s.Seed.ServiceRequestTypes.FirstOrDefault(t => State.Same(t.CallSubTypeId, Text(body, "RequestType")));
            var address = AddressOf(customer, Text(body, "AddressID"));
            if (asset == null || type == null || address == null || string.IsNullOrWhiteSpace(Text(body, "NatureOfComplaint")))
                return new { Status = false, WorkOrderID = (string)null };
            var order = new WorkOrder
            {
                WorkOrderId = s.NewWorkOrderId(), CustomerId = customer.ContGuid, Status = "Open", RaisedOn = DateTime.Now, RequestType = type.CallSubTypeName,
                ComplaintDescription = Text(body, "NatureOfComplaint"), ProductCategory = asset.Category.Name, ProductSubCategory = asset.SubCategory.Name,
                ProductItem = asset.ProductItem, Asset = asset, Address = s.FullAddress(address)
            };
            s.WorkOrders.Add(order);
            return new { Status = true, WorkOrderID = order.WorkOrderId };
        });

        Post(app, "/consumerAppCreateWorkOrderForDemo", s, body =>
        {
            var customer = s.CustomerById(Text(body, "CustomerId") ?? Text(body, "ContGuid"));
            var type = s.Seed.InstallationRequestTypes.FirstOrDefault(t => State.Same(t.CallSubTypeId, Text(body, "IncidentType")));
            var category = s.Category(Text(body, "StagingProductCategory"));
            var sub = s.SubCategoryByMapId(Text(body, "ProductSubCategory"));
            var address = AddressOf(customer, Text(body, "ADDRESS_ID"));
            string error = null;
            if (customer == null) error = "Unknown customer.";
            else if (type == null) error = "Unknown request type.";
            else if (category == null || sub == null || sub.Id != category.Id) error = "The sub-category does not belong to the category.";
            else if (address == null) error = "Unknown address.";
            if (error != null)
                return new { status = false, ErrDesc = error, WorkOrderID = (string)null };
            var order = new WorkOrder
            {
                WorkOrderId = s.NewWorkOrderId(), CustomerId = customer.ContGuid, Status = "Open", RaisedOn = DateTime.Now, RequestType = type.CallSubTypeName,
                ProductCategory = category.Name, ProductSubCategory = sub.Name, ProductItem = sub.Name, Address = s.FullAddress(address)
            };
            s.WorkOrders.Add(order);
            return new { Method = "CreateWODemo", CustomerId = customer.ContGuid, status = true, ErrDesc = "", WorkOrderID = order.WorkOrderId };
        });

        Post(app, "/ConsumerAppExistingServices", s, body =>
            s.WorkOrders.Where(w => State.Same(w.CustomerId, Text(body, "CustomerGuId"))).Select(w => new
            {
                w.WorkOrderId, w.Status, w.RaisedOn, w.ClosedOn, w.RequestType, w.ComplaintDescription, w.ProductCategory, w.ProductSubCategory,
                w.ProductItem, SerialNumber = w.Asset?.SerialNumber, InvoiceNumber = w.Asset?.InvoiceNumber, InvoiceDate = w.Asset?.InvoiceDate,
                Description = w.Asset?.Product?.Description, WarrantyDate = w.Asset?.InvoiceDate.AddYears(1),
                Scheme = w.Asset == null ? null : "Standard warranty (1 year)", Location = w.Asset?.Location, w.Address
            }).ToList());

        Get(app, "/ConsumerAppCallSubTypeMaster", s, () => s.Seed.InstallationRequestTypes);
        Get(app, "/ConsumerAppCallSubTypeService", s, () => s.Seed.ServiceRequestTypes);
    }

    static void MapOthers(WebApplication app, State s)
    {
        Get(app, "/FeatureInMaking", s, () => false);

        // Notifications are for everybody; those dated up to the day asked for are listed.
        Post(app, "/ConsumerAppAlertsAndNotifications", s, body =>
            s.Seed.Notifications.Where(n => string.CompareOrdinal(n.QueryDate.Substring(0, 10), Text(body, "QueryDate") ?? "9999") <= 0).ToList());

        Post(app, "/PostFeedback", s, body =>
        {
            var customer = s.CustomerById(Text(body, "CONT_ID"));
            var message = Text(body, "MESSAGE");
            var type = (int?)body.GetValue("TYPE", StringComparison.OrdinalIgnoreCase) ?? 0;
            if (customer == null || string.IsNullOrWhiteSpace(message))
                return new { CONT_ID = Text(body, "CONT_ID"), TYPE = type, MESSAGE = message, STATUS = "FAILED", EXCEPTION_DESC = "Customer and message are required." };
            s.Feedback.Add((customer.ContGuid, type, message));
            return new { CONT_ID = customer.ContGuid, TYPE = type, MESSAGE = message, STATUS = "SUCCESS" };
        });

        Post(app, "/ConsumerAppCustomerWishList", s, body =>
            (object)s.CustomerById(Text(body, "CustomerGuId"))?.Wishlist.Select(w => new { AppName = 1, CustomerGuId = Text(body, "CustomerGuId"), w.ProductCat, w.ProductItem })
            ?? new List<object>());

        // The state is required; a city or pin code left as the zero GUID does not filter.
        Post(app, "/ConsumerAppGeoLocator", s, body =>
        {
            var (state, city, pin) = (Text(body, "State"), Text(body, "City"), Text(body, "PinCode"));
            return s.Seed.Stores.Select(store => (store, pin: s.PinByCode(store.PinCode))).Where(x =>
            {
                var c = s.CityOf(x.pin.CityId);
                return IsSet(state) && State.Same(s.DistrictOfCity(c).StateId, state) && (!IsSet(city) || State.Same(c.Id, city))
                    && (!IsSet(pin) || State.Same(x.pin.Id, pin));
            }).Select(x => new
            {
                ACCOUNTNAME = x.store.OwnerName, AccountName = x.store.AccountName, Address = x.store.Address, EMAIL = x.store.Email, MOB = x.store.Mobile,
                State = s.StateOfCity(s.CityOf(x.pin.CityId)).Id, City = x.pin.CityId, PinCode = x.pin.Id
            }).ToList();
        });

        Get(app, "/YoutubeApi", s, () => new
        {
            YoutubeKey = s.Seed.YouTube.Key,
            PlaylistIds = string.Join(",", s.Seed.YouTube.Playlists.Select(p => p.Id)),
            PlaylistNames = string.Join(",", s.Seed.YouTube.Playlists.Select(p => p.Title)),
            PlaylistImages = string.Join(",", s.Seed.YouTube.Playlists.Select(p => p.Image))
        });

        // The partner shop's token API: a token for a known customer, when the client sends its id and secret.
        app.MapPost("/crm/customer_data_post", async (HttpRequest request) =>
        {
            using var reader = new StreamReader(request.Body);
            var body = JObject.Parse(await reader.ReadToEndAsync());
            lock (s.Gate)
            {
                var customer = s.CustomerById(Text(body, "CustomerGuid"));
                if (string.IsNullOrEmpty(request.Headers["client_id"]) || string.IsNullOrEmpty(request.Headers["secret"]) || customer == null)
                    return Json(new { CustomerGuid = Text(body, "CustomerGuid"), Token = "", Status = "0", Message = "Customer not found or client not authorised." });
                var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                return Json(new { CustomerGuid = customer.ContGuid, Token = token, Status = "1", Message = "OK" });
            }
        });

        // YouTube Data API v3 playlistItems.list: the key /YoutubeApi handed out, pages of maxResults.
        app.MapGet("/youtube/v3/playlistItems", (string playlistId, string key, string pageToken, int? maxResults) =>
        {
            // Any wrong or missing key gives 403 here, where the real API answers an invalid key
            // with 400; the part parameter the real API requires is not read at all.
            if (key != s.Seed.YouTube.Key)
                return Results.Json(new { error = new { code = 403, message = "The request is missing a valid API key." } }, statusCode: 403);
            if (playlistId == null || !s.Seed.YouTube.Videos.TryGetValue(playlistId, out var videos))
                return Results.Json(new { error = new { code = 404, message = "The playlist identified with the request's playlistId parameter cannot be found." } }, statusCode: 404);
            // The real API rejects maxResults outside 0 to 50, while here it is clamped: 80 gives
            // 50, and 0 gives 1 instead of no items.
            var size = Math.Clamp(maxResults ?? 5, 1, 50);
            // Tokens here are "P" and an item offset, so "P10" starts at the eleventh video; the
            // real tokens are opaque, and an unreadable token here restarts at the first item
            // instead of failing.
            var start = int.TryParse(pageToken?.TrimStart('P'), out var offset) ? offset : 0;
            // Items carry only title, playlistId, one default thumbnail and resourceId, where the
            // real API also sends an id and etag per item, more thumbnail sizes and snippet fields
            // such as publishedAt, channelId, description and position.
            var page = videos.Skip(start).Take(size).Select(v => new
            {
                kind = "youtube#playlistItem",
                snippet = new
                {
                    title = v.Title, playlistId,
                    thumbnails = new { @default = new { url = $"https://i.ytimg.com/vi/{v.VideoId}/default.jpg", width = 120, height = 90 } },
                    resourceId = new { kind = "youtube#video", videoId = v.VideoId }
                }
            }).ToList();
            // On the last page nextPageToken is written as null, where the real API leaves the
            // field out; for 12 videos, size 5 and start 10, 15 is not below 12, so there is no
            // next page.
            return Json(new
            {
                kind = "youtube#playlistItemListResponse",
                nextPageToken = start + size < videos.Count ? "P" + (start + size) : null,
                pageInfo = new { totalResults = videos.Count, resultsPerPage = size },
                items = page
            });
        });
    }
}
