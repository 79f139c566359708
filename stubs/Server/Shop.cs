// Stands in for the shop's back office: registrations, carts, orders and catalogue answers, kept in memory.
using System.Globalization;

namespace PelmeLin.Server;

class Shop
{
    static readonly string[] RegisterFields = { "mobno", "username", "email", "compname", "remarks", "par_add1", "gstin", "regid", "apnsid" };
    static readonly string[] UserFields = { "email", "compname", "remarks", "mobno", "par_add1", "gstin" };
    static readonly object[] None = Array.Empty<object>();

    readonly Catalog catalog;
    readonly string ftpRoot;
    readonly Dictionary<string, Device> devices = new();
    readonly List<Order> orders = new();
    readonly List<CustomRequest> customOrders = new();
    readonly List<Feedback> feedback = new();
    int nextNo = 1001;

    public Shop(Catalog catalog, string ftpRoot, string ftpServer)
    {
        this.catalog = catalog;
        this.ftpRoot = ftpRoot;
        if (ftpServer != null)
            catalog.Ftp["FTPSERVER"] = ftpServer;
    }

    // Returns the rows for <name>.aspx, or null when there is no such page.
    public List<object> Answer(string name, Func<string, string> q)
    {
        lock (this)
        {
            IEnumerable<object> rows = name.ToLowerInvariant() switch
            {
                "chkuid" => ChkUid(q("unid")),
                "register" => Register(q),
                "chkotp" => ChkOtp(q("unid"), q("otp")),
                "resendotp" => ResendOtp(q("unid")),
                "deleteregister" => DeleteRegister(q("unid")),
                "logout" => Logout(q("unid")),
                "getcategory" => GetCategory(q),
                "getbanner" => GetBanner(q("unid")),
                "getprdlist" => GetPrdList(q),
                "getproducts" => GetProducts(q),
                "miscsearch" => MiscSearch(q),
                "getdetails" => GetDetails(q("type")),
                "getcdet" => One(catalog.Contact),
                "sharemsg" => One(new { SHAREMSG = catalog.ShareMsg }),
                "chkproduct" => ChkProduct(q("unid"), q("prd_code")),
                "savecart" => SaveCart(q),
                "getcart" => One(new { CNT = Approved(q("unid")) == null ? 0 : OpenOrder(q("unid"))?.Lines.Count ?? 0 }),
                "getbooking" => GetBooking(q),
                "customorder" => CustomOrder(q),
                "getreseller" => GetReseller(q),
                "getuser" => GetUser(q("unid")),
                "updateuser" => UpdateUser(q),
                "updateprofile" => UpdateProfile(q("unid")),
                "savefeedback" => SaveFeedback(q("unid"), q("remarks")),
                _ => null
            };
            return rows?.ToList();
        }
    }

    // Registration

    IEnumerable<object> ChkUid(string unid)
    {
        var d = devices.GetValueOrDefault(unid);
        if (d == null)
            return One(new { result = 250, autologin = catalog.Settings.AutoLogin ? "1" : "0", message = "Please register to continue.", imgidpath = "" });
        if (d.State == DeviceState.Otp)
            return One(new { result = 10, otptext = OtpText(d), otpexpiry = SecondsLeft(d), message = "Please enter the OTP.", imgidpath = "" });
        if (d.State == DeviceState.Waiting)
            return One(new { result = 2, message = "Your registration is awaiting approval.\\nPlease check again later.", imgidpath = "" });
        return One(new { result = 1, name = d.Form["username"], imgidpath = d.Image, message = "" });
    }

    IEnumerable<object> Register(Func<string, string> q)
    {
        var d = new Device();
        foreach (var field in RegisterFields)
            d.Form[field] = q(field);
        devices[q("unid")] = d;

        if (catalog.Settings.AutoLogin && d.Form["mobno"] == "9999999999" && d.Form["compname"] == "Guest")
        {
            d.State = DeviceState.Approved;
            return One(new { result = 2, message = $"Welcome {d.Form["username"]}. Your registration is approved.\\nTap Check for Approval." });
        }
        SendOtp(q("unid"), d);
        return One(new { result = 10, otptext = OtpText(d), otpexpiry = SecondsLeft(d) });
    }

    IEnumerable<object> ChkOtp(string unid, string otp)
    {
        var d = devices.GetValueOrDefault(unid);
        if (d == null || d.State != DeviceState.Otp)
            return One(new { result = 0, message = "No OTP is pending for this device." });
        if (DateTime.UtcNow > d.OtpExpires)
            return One(new { result = 2, message = "OTP expired." });
        if (otp != d.Otp)
            return One(new { result = 0, message = "Invalid OTP." });

        d.State = catalog.Settings.ApproveOnOtp ? DeviceState.Approved : DeviceState.Waiting;
        return One(new
        {
            result = 1,
            message = catalog.Settings.ApproveOnOtp
                ? "Your mobile number is verified and your registration is approved. Tap Check for Approval."
                : "Your mobile number is verified. Your registration is awaiting approval."
        });
    }

    IEnumerable<object> ResendOtp(string unid)
    {
        var d = devices.GetValueOrDefault(unid);
        if (d == null || d.State != DeviceState.Otp)
            return One(new { result = 0, message = "No OTP is pending for this device." });
        SendOtp(unid, d);
        return One(new { result = 1, otptext = OtpText(d), otpexpiry = SecondsLeft(d) });
    }

    IEnumerable<object> DeleteRegister(string unid) =>
        devices.Remove(unid)
            ? One(new { result = 1, message = "Registration deleted." })
            : One(new { result = 0, message = "This device is not registered." });

    IEnumerable<object> Logout(string unid) =>
        devices.Remove(unid)
            ? One(new { result = 1, message = "You have been signed out." })
            : One(new { result = 0, message = "This device is not registered." });

    void SendOtp(string unid, Device d)
    {
        d.State = DeviceState.Otp;
        d.Otp = Random.Shared.Next(100000, 1000000).ToString();
        d.OtpExpires = DateTime.UtcNow.AddSeconds(catalog.Settings.OtpSeconds);
        Console.WriteLine($"OTP for {unid}: {d.Otp}");
    }

    static string OtpText(Device d)
    {
        var m = d.Form["mobno"];
        return "Enter OTP sent to " + (m.Length > 4 ? m[..2] + new string('x', m.Length - 4) + m[^2..] : m);
    }

    static int SecondsLeft(Device d) => Math.Max(0, (int)Math.Ceiling((d.OtpExpires - DateTime.UtcNow).TotalSeconds));

    Device Approved(string unid) =>
        devices.TryGetValue(unid, out var d) && d.State == DeviceState.Approved ? d : null;

    // Catalogue

    IEnumerable<object> GetCategory(Func<string, string> q)
    {
        if (Approved(q("unid")) == null)
            return None;
        var type = q("ntype").ToUpperInvariant();
        if (type == "I")
            return catalog.Groups.SelectMany(g => catalog.Categories
                .Where(c => c.Parent == 0 && c.FavOrder == g.FavOrder)
                .Select(CategoryRow)
                .Prepend(new { CCODE = 0, CATEGORY = g.Heading, NAME = g.Heading, PRD_IMAGE = "", FAVORDER = g.FavOrder, ORD = 0 }));

        var level = type == "S" ? 2 : type == "SS" ? 3 : 0;
        int.TryParse(q("cnd"), out var parent);
        return catalog.Categories.Where(c => c.Parent == parent && Level(c) == level).Select(CategoryRow);
    }

    IEnumerable<object> GetBanner(string unid)
    {
        if (Approved(unid) == null)
            return None;
        return catalog.Banners.Select(b => new { CODE = b.Code, SUBCATG = Catg(b.Code).Name, IMG = Image(b.Image), PRD_NAME = b.Name, PRD_SPEC = b.Spec });
    }

    IEnumerable<object> GetPrdList(Func<string, string> q)
    {
        if (Approved(q("unid")) == null)
            return None;
        var subcatg = q("subcatg");
        int.TryParse(subcatg, out var code);
        Func<Product, bool> match = q("ntype").ToUpperInvariant() switch
        {
            "N" => p => p.New && (subcatg == "" || Catg(p.SubSub).Parent == code),
            "R" => p => !p.New && Catg(p.SubSub).Parent == code,
            "I" => p => p.SubSub == code,
            _ => p => false
        };
        return catalog.Products.Where(match).Select(ProductRow);
    }

    IEnumerable<object> GetProducts(Func<string, string> q)
    {
        if (Approved(q("unid")) == null || q("type") != "B")
            return None;
        return catalog.Products.Where(p => p.Code == q("cnd")).Select(ProductRow);
    }

    IEnumerable<object> MiscSearch(Func<string, string> q)
    {
        if (Approved(q("unid")) == null)
            return None;
        var text = q("cnd");
        return catalog.Products
            .Where(p => new[] { p.Name, p.Code, p.SearchText ?? "" }.Any(s => s.Contains(text, StringComparison.OrdinalIgnoreCase)))
            .Select(ProductRow);
    }

    IEnumerable<object> GetDetails(string type) => type switch
    {
        "N" => One(new { SMSNO = catalog.Settings.WhatsApp }),
        "F" => One(catalog.Ftp),
        "A" => One(new { DETAILS = catalog.About }),
        "T" => One(new { DETAILS = catalog.Terms }),
        _ => None
    };

    object CategoryRow(Category c) =>
        new { CCODE = c.Code, CATEGORY = c.Name, NAME = c.Name, PRD_IMAGE = Image(c.Image), FAVORDER = Root(c).FavOrder, ORD = 1 };

    object ProductRow(Product p)
    {
        var subSub = Catg(p.SubSub);
        var sub = Catg(subSub.Parent);
        string Img(int i) => i < p.Images.Length ? Image(p.Images[i]) : "";
        int Has(int i) => i < p.Images.Length ? 1 : 0;
        return new
        {
            PRD_CODE = p.Code, PRD_NAME = p.Name,
            IMG = Img(0), IMG1 = Img(1), IMG2 = Img(2), IMG3 = Img(3),
            IMGYESNO1 = Has(1), IMGYESNO2 = Has(2), IMGYESNO3 = Has(3),
            TIMG = Image("thumb/" + p.Images[0]),
            CATEGORY = Catg(sub.Parent).Name, SUBCATG = sub.Name, SUBSUBCATG = subSub.Name,
            MCARTON = p.Carton ?? "", INNERPACK = p.InnerPack ?? "",
            RATE = p.Rate, MRP = p.Mrp, DISC = p.Disc, MOQ = p.Moq,
            PRD_UNIT = p.Unit, PRD_SPEC = p.Spec ?? "", YOUTUBE = p.Youtube ?? "",
            HSN_SC = p.Hsn, GSTTAX = p.Gst, INSTOCK = p.InStock, SEARCHTEXT = p.SearchText ?? ""
        };
    }

    Category Catg(int code) => catalog.Categories.First(c => c.Code == code);

    Category Root(Category c) => c.Parent == 0 ? c : Root(Catg(c.Parent));

    int Level(Category c) => c.Parent == 0 ? 1 : Level(Catg(c.Parent)) + 1;

    string Image(string file) => catalog.Settings.ImageBase + file;

    // Cart and orders: a device's cart is its open order of today.

    IEnumerable<object> ChkProduct(string unid, string code)
    {
        if (Approved(unid) == null)
            return One(new { status = 0 });
        var open = OpenOrder(unid);
        return One(new { status = open != null && open.Lines.Any(l => l.Code == code) ? 2 : 1 });
    }

    IEnumerable<object> SaveCart(Func<string, string> q)
    {
        var unid = q("unid");
        if (Approved(unid) == null)
            return One(new { result = 0 });
        var open = OpenOrder(unid);
        if (open != null && open.Lines.Any(l => l.Code == q("prd_code")))
            return One(new { result = 2 });
        if (open == null)
        {
            open = new Order { OrdNo = nextNo++, Unid = unid, BillDate = Today() };
            orders.Add(open);
        }
        var product = catalog.Products.FirstOrDefault(p => p.Code == q("prd_code"));
        open.Lines.Add(new Line
        {
            Code = q("prd_code"), Name = q("prd_name"), Unit = q("prd_unit"), Remarks = q("remarks"),
            Qty = Count(q("quantity")), Rate = Number(q("rate")), Image = product == null ? "" : Image(product.Images[0])
        });
        return One(new { result = 1 });
    }

    IEnumerable<object> GetBooking(Func<string, string> q)
    {
        var d = Approved(q("unid"));
        if (d == null || q("type") != "O")
            return None;
        var mine = orders.Where(o => o.Unid == q("unid"));
        if (q("option") == "summary")
            return mine.OrderByDescending(o => o.OrdNo).Select(o => new
            {
                ORDNO = o.OrdNo, BILLDATE = o.BillDate, QTY = o.Lines.Count, QUANTITY = o.Lines.Sum(l => l.Qty),
                AMOUNT = o.Lines.Sum(l => l.Qty * l.Rate), COMMENT = ""
            });
        if (q("option") != "details")
            return None;
        var order = mine.FirstOrDefault(o => o.OrdNo.ToString() == q("cnd"));
        if (order == null)
            return None;
        return order.Lines.Select((l, i) => new
        {
            SER_NO = i + 1, PRD_CODE = l.Code, PRD_NAME = l.Name, QTY = l.Qty, AMOUNT = l.Qty * l.Rate, STATUS = "Pending",
            REMARKS = l.Remarks, IMAGENAME = l.Image, PRDSTATUS = "0", USERNAME = d.Form["username"],
            BILLDATE = order.BillDate, ORDNO = order.OrdNo
        });
    }

    IEnumerable<object> CustomOrder(Func<string, string> q)
    {
        if (Approved(q("unid")) == null)
            return One(new { result = 0 });
        var billNo = nextNo++;
        customOrders.Add(new CustomRequest(billNo, q("unid"), q("prd_name"), q("remarks"), Count(q("quantity")), Number(q("rate")), Today()));
        return One(new { result = billNo });
    }

    Order OpenOrder(string unid) => orders.FirstOrDefault(o => o.Unid == unid && o.BillDate == Today());

    static string Today() => DateTime.Today.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);

    static decimal Number(string s) => decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : 0;

    static int Count(string s) => int.TryParse(s, out var n) ? n : 0;

    // Customer

    IEnumerable<object> GetReseller(Func<string, string> q)
    {
        if (Approved(q("unid")) == null)
            return None;
        return catalog.Resellers
            .Where(r => q("par_code") == "" || r["PAR_CODE"] == q("par_code"))
            .Select(r => r.ToDictionary(f => f.Key, f => f.Key == "LOGO" ? Image(f.Value) : f.Value));
    }

    IEnumerable<object> GetUser(string unid)
    {
        var d = Approved(unid);
        if (d == null)
            return None;
        var f = d.Form;
        return One(new { IMG = d.Image, MOBNO = f["mobno"], EMAIL = f["email"], COMPNAME = f["compname"], PAR_ADD1 = f["par_add1"], GSTIN = f["gstin"], REMARKS = f["remarks"] });
    }

    IEnumerable<object> UpdateUser(Func<string, string> q)
    {
        var d = Approved(q("unid"));
        if (d == null)
            return One(new { result = 0 });
        foreach (var field in UserFields)
            d.Form[field] = q(field);
        return One(new { result = 1 });
    }

    // The app uploads the picture by FTP to <FTPUPATH>PROFILE/; the newest file there becomes the device's picture.
    IEnumerable<object> UpdateProfile(string unid)
    {
        var d = Approved(unid);
        var folder = ftpRoot == null ? null : Path.Combine(ftpRoot, catalog.Ftp["FTPUPATH"].Trim('/'), "PROFILE");
        var file = folder != null && Directory.Exists(folder)
            ? new DirectoryInfo(folder).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault()
            : null;
        if (d == null || file == null)
            return One(new { result = 0 });
        d.Image = Image("PROFILE/" + file.Name);
        return One(new { result = 1 });
    }

    IEnumerable<object> SaveFeedback(string unid, string remarks)
    {
        if (Approved(unid) == null)
            return One(new { result = 0 });
        feedback.Add(new Feedback(unid, remarks, Today()));
        return One(new { result = 1 });
    }

    static IEnumerable<object> One(object row) => new[] { row };
}

enum DeviceState { Otp, Waiting, Approved }

class Device
{
    public Dictionary<string, string> Form = new();
    public DeviceState State;
    public string Otp;
    public DateTime OtpExpires;
    public string Image = "";
}

class Order
{
    public int OrdNo;
    public string Unid;
    public string BillDate;
    public List<Line> Lines = new();
}

class Line
{
    public string Code, Name, Unit, Remarks, Image;
    public int Qty;
    public decimal Rate;
}

record CustomRequest(int BillNo, string Unid, string Name, string Remarks, int Qty, decimal Rate, string BillDate);

record Feedback(string Unid, string Remarks, string Date);
