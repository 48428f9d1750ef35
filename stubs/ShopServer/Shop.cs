// The stand-in's state: the seed data (categories, people, products, files, users, scores) and what
// changes while it runs (tokens, orders, gifts, archive state, trials, codes, captchas), plus the JSON
// shapes the client reads and the file encodings it decodes.
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class Cat { public string id, name, slug, parent_id; public List<Banner> banners = new(); }
public class Banner { public string id, key, value, url; }
public class Person { public string id, name; }
public class ShopFile { public string id, original_extension, name, related_file_id; public int related_from, related_to; }
public class Score { public string id, product_id, comment, date, user_name; public double rank; }

public class Prod
{
    public string id, name, body, isbn, cat_key, cat_type, detail, description, file_type, publisher;
    public double price, old_price, priced, old_priced;
    public int review_time, release_date;
    public List<string> cat_ids = new(), authors = new(), translators = new();
    public List<ShopFile> files = new();
    public List<Score> Scores = new();
    public double Rank => Scores.Count == 0 ? 0 : Math.Round(Scores.Average(s => s.rank), 2);
}

public class Acct
{
    public string id, username, password, name, mobile, email, ref_code, ref_by = "";
    public bool active = true;
    public string Code;                                          // last SMS / e-mail code
    public List<Prod> Gifts = new();
    public HashSet<Prod> GivenAway = new();                      // gifts sent: no longer the sender's
    public HashSet<Prod> Archived = new();
    public HashSet<string> Trials = new();                       // file ids reviewed once
    public Dictionary<string, DateTime> VideoGrants = new();     // file id -> trial end (UTC)
}

public class Order
{
    public string id, status = "in_progress", rand;
    public Acct owner;
    public List<Prod> products = new();
}

public class Seed
{
    public Dictionary<string, string> sorts = new();
    public List<Cat> categories = new();
    public List<Person> people = new();
    public List<Prod> products = new();
    public List<Acct> users = new();
    public List<Score> scores = new();
}

public class Shop
{
    public static readonly JsonSerializerOptions Json = new() { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public readonly Seed Data;
    public readonly Dictionary<string, Acct> Tokens = new();
    public readonly List<Order> Orders = new();
    public readonly Dictionary<string, string> Captchas = new();   // rand -> answer
    public readonly Dictionary<string, int> Fails = new();         // user name -> failed sign-ins
    public readonly Dictionary<string, byte[]> Samples = new();
    readonly byte[] key, iv;
    int nextId = 1000;

    public Shop(string dir, string aesKey, string aesIv)
    {
        Data = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(dir, "seed.json")), Json);
        foreach (var s in Data.scores)
        {
            s.id = NextId();
            Prod(s.product_id).Scores.Add(s);
        }
        foreach (var f in Directory.GetFiles(Path.Combine(dir, "samples")))
            Samples[Path.GetExtension(f).TrimStart('.')] = File.ReadAllBytes(f);
        Samples["epub"] = Epub();
        key = Encoding.UTF8.GetBytes(aesKey);
        iv = Encoding.UTF8.GetBytes(aesIv);
    }

    public string NextId() => (nextId++).ToString();
    public static string Digits(int n) => string.Concat(Enumerable.Range(0, n).Select(_ => RandomNumberGenerator.GetInt32(10)));
    public Cat Cat(string id) => Data.categories.FirstOrDefault(c => c.id == id);
    public Prod Prod(string id) => Data.products.FirstOrDefault(p => p.id == id);
    public Acct FindUser(string name) => string.IsNullOrWhiteSpace(name) ? null
        : Data.users.FirstOrDefault(u => u.username == name || u.mobile == name || u.email == name);
    public List<Cat> Children(Cat c) => Data.categories.Where(x => x.parent_id == c.id).ToList();
    public IEnumerable<Cat> Subtree(Cat c) => new[] { c }.Concat(Children(c).SelectMany(Subtree));

    public string NewToken(Acct u)
    {
        var t = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        Tokens[t] = u;
        return t;
    }

    /// Products from the user's paid orders and the gifts received, less those given away.
    public List<Prod> Bought(Acct u) => Orders.Where(o => o.owner == u && o.status == "done")
        .SelectMany(o => o.products).Concat(u.Gifts).Distinct().Except(u.GivenAway).ToList();

    public (ShopFile file, Prod prod) FindFile(string id) => Data.products.SelectMany(p => p.files.Select(f => (f, p)))
        .FirstOrDefault(x => x.f.id == id);

    public static string PersianToday()
    {
        var pc = new PersianCalendar();
        var d = DateTime.Now;
        return $"{pc.GetYear(d):0000}/{pc.GetMonth(d):00}/{pc.GetDayOfMonth(d):00}";
    }

    // ---- JSON shapes ----

    public object PersonJson(string id) => Data.people.FirstOrDefault(p => p.id == id) is { } p
        ? new { p.id, p.name, mobile = "", email = "", meta_string = "{}", ref_code = "", ref_by = "" } : null;

    string Names(List<string> ids) => string.Join("، ", ids.Select(i => Data.people.FirstOrDefault(p => p.id == i)?.name));

    public object CatJson(Cat c, string b)
    {
        var kids = Children(c);
        var meta = new Dictionary<string, object> { ["sorts"] = Data.sorts };
        if (kids.Count > 0)
            meta["cats"] = kids.ToDictionary(k => k.id, k => k.name);
        return new
        {
            c.id, c.name, c.slug,
            meta_string = JsonSerializer.Serialize(meta, Json),
            banners_string = JsonSerializer.Serialize(c.banners.Select(x => new { x.id, x.key, value = b + "/" + x.value, url = b + "/" + x.url }), Json),
            products = Data.products.Where(p => p.cat_ids.Contains(c.id)).Select(p => ProdJson(p, b)).ToList(),
            children = kids.Select(k => CatJson(k, b)).ToList(),
        };
    }

    public object FileJson(ShopFile f, Prod p, string b)
    {
        bool video = f.original_extension == "mp4";
        return new
        {
            f.id, f.original_extension,
            extension = f.original_extension is "pdf" or "mp3" ? "zip" : f.original_extension,
            url = $"{b}/v1/files/{f.id}", f.name, f.related_file_id, f.related_from, f.related_to,
            direct_url = video ? $"{b}/v1/files/{f.id}/stream?x=1" : "",
            check_trial_url = video ? $"{b}/v1/files/{f.id}/check_trial" : "",
            OwnerProductId = int.Parse(p.id),
        };
    }

    public static object ScoreJson(Score s) => new { s.id, s.rank, s.comment, s.date, s.user_name };

    public object ProdJson(Prod p, string b) => new
    {
        p.id, p.name, p.body, p.isbn, p.price, p.old_price, p.priced, p.old_priced, p.review_time, p.release_date,
        p.cat_key, p.cat_type, p.detail, p.description,
        thumbnail_url = $"{b}/images/{p.id}.png",
        authors_string = Names(p.authors), translators_string = Names(p.translators),
        cat_ids = string.Join(",", p.cat_ids), rank = p.Rank,
        url = $"{b}/v1/products/{p.id}", p.file_type, scores_count = p.Scores.Count,
        authors = p.authors.Select(PersonJson).ToList(), translators = p.translators.Select(PersonJson).ToList(),
        publisher = PersonJson(p.publisher),
        files = p.files.Select(f => FileJson(f, p, b)).ToList(),
        scores = p.Scores.Select(ScoreJson).ToList(),
    };

    public object OrderJson(Order o, string b)
    {
        double final = o.products.Sum(p => p.price), bas = o.products.Sum(p => p.old_price > 0 ? p.old_price : p.price);
        double finald = o.products.Sum(p => p.priced), basd = o.products.Sum(p => p.old_priced > 0 ? p.old_priced : p.priced);
        return new
        {
            o.id, o.status, o.rand, sum_price = o.products.Count,
            base_price = bas, discount_price = bas - final, final_price = final,
            base_priced = basd, discount_priced = Math.Round(basd - finald, 2), final_priced = finald,
            OwnerUserId = o.owner.id,
            products = o.products.Select(p => ProdJson(p, b)).ToList(),
        };
    }

    // ---- files ----

    /// The text decodeFile reverses: Base64(AES-CBC-PKCS7(UTF8(Base64(bytes)))).
    public string Encode(byte[] data)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(Convert.ToBase64String(data)), iv, PaddingMode.PKCS7));
    }

    /// A zip entry "<file id>.<ext>" holding the encoded sample of that kind.
    public (string, byte[]) Entry(string fileId, string ext) => (fileId + "." + ext, Encoding.ASCII.GetBytes(Encode(Samples[ext])));

    public static byte[] Zip(params (string name, byte[] data)[] entries)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (name, data) in entries)
            {
                var level = name == "mimetype" ? CompressionLevel.NoCompression : CompressionLevel.Optimal;
                using var s = zip.CreateEntry(name, level).Open();
                s.Write(data);
            }
        return ms.ToArray();
    }

    static byte[] Epub()
    {
        static byte[] T(string s) => Encoding.UTF8.GetBytes(s);
        return Zip(
            ("mimetype", T("application/epub+zip")),
            ("META-INF/container.xml", T("<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>")),
            ("OEBPS/content.opf", T("<?xml version=\"1.0\" encoding=\"utf-8\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"bid\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>نمونه</dc:title><dc:language>fa</dc:language><dc:identifier id=\"bid\">sample-1</dc:identifier></metadata><manifest><item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/><item id=\"c1\" href=\"c1.xhtml\" media-type=\"application/xhtml+xml\"/></manifest><spine toc=\"ncx\"><itemref idref=\"c1\"/></spine></package>")),
            ("OEBPS/toc.ncx", T("<?xml version=\"1.0\" encoding=\"utf-8\"?><ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><head><meta name=\"dtb:uid\" content=\"sample-1\"/></head><docTitle><text>نمونه</text></docTitle><navMap><navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>فصل یک</text></navLabel><content src=\"c1.xhtml\"/></navPoint></navMap></ncx>")),
            ("OEBPS/c1.xhtml", T("<?xml version=\"1.0\" encoding=\"utf-8\"?><html xmlns=\"http://www.w3.org/1999/xhtml\" dir=\"rtl\"><head><title>فصل یک</title></head><body><h1>فصل یک</h1><p>این یک کتاب نمونه است.</p></body></html>")));
    }

    // ---- PNG (grey, 8 bit) ----

    static readonly int[] Font = { 0x7B6F, 0x2C97, 0x73E7, 0x73CF, 0x5BC9, 0x79CF, 0x79EF, 0x7249, 0x7BEF, 0x7BCF }; // 3x5, rows top down

    /// The digits of text drawn black on white, 6 pixels per font dot.
    public static byte[] DigitsPng(string text)
    {
        const int S = 6;
        return Png((4 * text.Length + 1) * S, 7 * S, (x, y) =>
        {
            int cx = x / S - 1, cy = y / S - 1;
            if (cx < 0 || cy < 0 || cy > 4 || cx % 4 == 3 || cx / 4 >= text.Length) return 255;
            return (Font[text[cx / 4] - '0'] >> (14 - cy * 3 - cx % 4) & 1) == 1 ? (byte)0 : (byte)255;
        });
    }

    public static byte[] Png(int w, int h, Func<int, int, byte> pixel)
    {
        var raw = new byte[(w + 1) * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                raw[y * (w + 1) + 1 + x] = pixel(x, y);
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            zs.Write(raw);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", [.. BE(w), .. BE(h), 8, 0, 0, 0, 0]);
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    static byte[] BE(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] td = [.. Encoding.ASCII.GetBytes(type), .. data];
        uint c = 0xFFFFFFFF;
        foreach (var b in td)
        {
            c ^= b;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        s.Write(BE(data.Length));
        s.Write(td);
        s.Write(BE((int)~c));
    }
}
