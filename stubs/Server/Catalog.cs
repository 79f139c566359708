// Stands in for the shop's database tables: the catalogue, shop details and settings read from the data file.
using System.Text.Json;

namespace PelmeLin.Server;

class Catalog
{
    public Settings Settings { get; set; }
    public Dictionary<string, string> Ftp { get; set; }
    public Dictionary<string, string> Contact { get; set; }
    public string ShareMsg { get; set; }
    public string About { get; set; }
    public string Terms { get; set; }
    public List<Group> Groups { get; set; }
    public List<Category> Categories { get; set; }
    public List<Product> Products { get; set; }
    public List<Banner> Banners { get; set; }
    public List<Dictionary<string, string>> Resellers { get; set; }

    public static Catalog Load(string file) =>
        JsonSerializer.Deserialize<Catalog>(File.ReadAllText(file), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
}

record Settings(bool ApproveOnOtp, bool AutoLogin, int OtpSeconds, string ImageBase, string WhatsApp);

record Group(int FavOrder, string Heading);

// Parent 0 marks a category; a sub-category's parent is a category, a sub-sub-category's parent a sub-category.
record Category(int Code, string Name, string Image, int Parent, int FavOrder);

// SubSub is the product's sub-sub-category; Images[0] is the main picture, Images[1..3] the extra ones.
record Product(string Code, string Name, int SubSub, string[] Images, decimal Rate, decimal Mrp, decimal Disc, int Moq,
    string Unit, string Spec, string Youtube, string Hsn, decimal Gst, int InStock, string Carton, string InnerPack,
    string SearchText, bool New);

// Code is the sub-category the banner opens.
record Banner(int Code, string Image, string Name, string Spec);
