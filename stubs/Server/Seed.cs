// Stand-in for the backend's master data: the shapes of seed.json, which the server loads at start.
namespace Jalvalia.Server;

public class Seed
{
    public List<Named> States { get; set; }
    public List<District> Districts { get; set; }
    public List<City> Cities { get; set; }
    public List<PinCode> PinCodes { get; set; }
    public List<Named> ProductCategories { get; set; }
    public List<SubCategory> ProductSubCategories { get; set; }
    public List<Product> ProductMasters { get; set; }
    public List<Serial> Serials { get; set; }
    public List<RequestType> ServiceRequestTypes { get; set; }
    public List<RequestType> InstallationRequestTypes { get; set; }
    public List<Store> Stores { get; set; }
    public List<Notification> Notifications { get; set; }
    public List<WishlistItem> Wishlist { get; set; }
    public YouTube YouTube { get; set; }
}

public class Named { public string Id { get; set; } public string Name { get; set; } }
public class District : Named { public string StateId { get; set; } }
public class City : Named { public string DistrictId { get; set; } }
public class PinCode { public string Id { get; set; } public string CityId { get; set; } public string Code { get; set; } }
/// <summary>Id is the category's id; SubId lists the products; MapId is what registrations send.</summary>
public class SubCategory : Named { public string SubId { get; set; } public string MapId { get; set; } }
/// <summary>SubId is the product code; SubCategorySubId the sub-category it belongs to.</summary>
public class Product : Named { public string SubId { get; set; } public string SubCategorySubId { get; set; } public string Description { get; set; } }
public class Serial { public string Number { get; set; } public string ProductId { get; set; } }
public class RequestType { public string CallSubTypeId { get; set; } public string CallSubTypeName { get; set; } }
public class Store { public string OwnerName { get; set; } public string AccountName { get; set; } public string Address { get; set; } public string Email { get; set; } public string Mobile { get; set; } public string PinCode { get; set; } }
public class Notification { public string QueryDate { get; set; } public string Message { get; set; } }
public class WishlistItem { public string ProductCat { get; set; } public string ProductItem { get; set; } }
public class YouTube { public string Key { get; set; } public List<Playlist> Playlists { get; set; } public Dictionary<string, List<Video>> Videos { get; set; } }
public class Playlist { public string Id { get; set; } public string Title { get; set; } public string Image { get; set; } }
public class Video { public string VideoId { get; set; } public string Title { get; set; } }
