// Stand-in for the backend's records: what the calls create and read back, kept in memory for the
// life of the process, with the geography and catalogue lookups over the seed.
using System.Globalization;

namespace Jalvalia.Server;

public class Customer
{
    public string ContGuid { get; set; }
    public int Salutation { get; set; }
    public string FName { get; set; }
    public string LName { get; set; }
    public string Mob { get; set; }
    public string Email { get; set; }
    public string Pwd { get; set; }
    public string AlternateMob { get; set; }
    public DateTime Dob { get; set; }
    public DateTime Doa { get; set; }
    /// <summary>The code of a password reset in progress; changing the password uses it up.</summary>
    public string ResetOtp { get; set; }
    public List<WishlistItem> Wishlist { get; set; }
}

public class PendingSignUp
{
    public string RecId { get; set; }
    public int Salutation { get; set; }
    public string FName { get; set; }
    public string LName { get; set; }
    public string Mob { get; set; }
    public string UName { get; set; }
    public string Pwd { get; set; }
    public string Otp { get; set; }
}

public class AddressRecord
{
    public string Id { get; set; }
    public string CustomerId { get; set; }
    public string Street1 { get; set; }
    public string Street2 { get; set; }
    public PinCode Pin { get; set; }
}

public class Asset
{
    public string AssetId { get; set; }
    public string CustomerId { get; set; }
    public string SerialNumber { get; set; }
    public Named Category { get; set; }
    public SubCategory SubCategory { get; set; }
    /// <summary>Null when the product was registered by its sub-category alone.</summary>
    public Product Product { get; set; }
    public string ProductItem => Product?.Name ?? SubCategory.Name;
    public string InvoiceNumber { get; set; }
    public DateTime InvoiceDate { get; set; }
    public string Location { get; set; }
    public string PurchasedFrom { get; set; }
}

public class WorkOrder
{
    public string WorkOrderId { get; set; }
    public string CustomerId { get; set; }
    public string Status { get; set; }
    public DateTime RaisedOn { get; set; }
    public DateTime? ClosedOn { get; set; }
    public string RequestType { get; set; }
    public string ComplaintDescription { get; set; }
    public string ProductCategory { get; set; }
    public string ProductSubCategory { get; set; }
    public string ProductItem { get; set; }
    public Asset Asset { get; set; }
    public string Address { get; set; }
}

public class State
{
    /// <summary>Where a product's registration reports it is installed, by the app's codes.</summary>
    public static readonly string[] Locations =
    {
        "Balcony", "Bath Room 1", "Bath Room 2", "Bath Room 3", "Bed Room 1", "Bed Room 2", "Bed Room 3",
        "Bed Room 4", "Kitchen", "Living Room", "Lobby", "Office", "Parking", "Terrace", "Others"
    };
    public const int FirstLocationCode = 910590000;

    readonly Random random = new Random();

    public State(Seed seed) { Seed = seed; }

    public Seed Seed { get; }
    public object Gate { get; } = new object();
    public List<Customer> Customers { get; } = new List<Customer>();
    public List<PendingSignUp> Pending { get; } = new List<PendingSignUp>();
    public List<AddressRecord> Addresses { get; } = new List<AddressRecord>();
    public List<Asset> Assets { get; } = new List<Asset>();
    public List<WorkOrder> WorkOrders { get; } = new List<WorkOrder>();
    public List<(string CustomerId, int Type, string Message)> Feedback { get; } = new List<(string, int, string)>();
    int lastWorkOrder = 1000;

    public static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>The user name is the mobile number or the e-mail address.</summary>
    public Customer CustomerByUserName(string userName) =>
        string.IsNullOrWhiteSpace(userName) ? null : Customers.FirstOrDefault(c => Same(c.Mob, userName) || Same(c.Email, userName));

    public Customer CustomerById(string id) => Customers.FirstOrDefault(c => Same(c.ContGuid, id));

    /// <summary>A one-time code; the server prints it, as the SMS or e-mail it stands in for.</summary>
    public string NewOtp(string to)
    {
        var otp = random.Next(0, 1000000).ToString("D6", CultureInfo.InvariantCulture);
        Console.WriteLine($"[sms] to {to}: {otp} is your Jalvalia one-time code.");
        return otp;
    }

    public string NewWorkOrderId() => "WO-" + (++lastWorkOrder).ToString(CultureInfo.InvariantCulture);

    public Named StateOf(string id) => Seed.States.FirstOrDefault(s => Same(s.Id, id));
    public District DistrictOf(string id) => Seed.Districts.FirstOrDefault(d => Same(d.Id, id));
    public City CityOf(string id) => Seed.Cities.FirstOrDefault(c => Same(c.Id, id));
    public PinCode PinOf(string id) => Seed.PinCodes.FirstOrDefault(p => Same(p.Id, id));
    public PinCode PinByCode(string code) => Seed.PinCodes.FirstOrDefault(p => p.Code == code?.Trim());
    public District DistrictOfCity(City city) => DistrictOf(city.DistrictId);
    public Named StateOfCity(City city) => StateOf(DistrictOfCity(city).StateId);

    public Named Category(string id) => Seed.ProductCategories.FirstOrDefault(c => Same(c.Id, id));
    public SubCategory SubCategoryByMapId(string mapId) => Seed.ProductSubCategories.FirstOrDefault(s => Same(s.MapId, mapId));
    public Product ProductOfSerial(string serial)
    {
        var known = Seed.Serials.FirstOrDefault(s => Same(s.Number, serial));
        return known == null ? null : Seed.ProductMasters.First(p => p.Id == known.ProductId);
    }
    public SubCategory SubCategoryOf(Product product) => Seed.ProductSubCategories.First(s => s.SubId == product.SubCategorySubId);

    /// <summary>The address in one line, as the app builds it: "Street1, [Street2, ]City, District, State - PIN".</summary>
    public string FullAddress(AddressRecord address)
    {
        var city = CityOf(address.Pin.CityId);
        return address.Street1 + ", " + (string.IsNullOrEmpty(address.Street2) ? "" : address.Street2 + ", ")
            + city.Name + ", " + DistrictOfCity(city).Name + ", " + StateOfCity(city).Name + " - " + address.Pin.Code;
    }
}
