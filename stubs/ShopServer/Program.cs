// Stand-in for the shop's web API, the server behind Base.Baseurl, so that the client and the library
// can be run and tried on this machine. It is not the shop's server. Categories, products, files and
// users come from seed.json; orders, scores, gifts, archive state, trials, codes and sign-in tokens are
// kept in memory and lost at exit. SMS and e-mail codes and captcha answers are written to the console.
//
// Start:  dotnet run --project stubs/ShopServer --urls http://127.0.0.1:5080   (without --urls: the same)
// and set the client's App.config BaseUrl (Base.Baseurl) to "http://127.0.0.1:5080/" ("…/api/" works as well).
// Configuration (appsettings.json, or environment variables of the same names): SHOP_AES_KEY and
// SHOP_AES_IV, the key and IV of the encoded pdf and mp3 files, the same values as the client's App.config.
// Seed users (user name / password): ali / 1234 and sara / abcd.
//
// Purchases: it answers unpaid, and nothing in it or in its seed makes a product bought. Only when it is
// started with the environment variable SHOP_TEST_PAYMENTS=1 does it map the test-only call
// POST v1/test/orders/{id}/pay, which marks the caller's in-progress order paid ("done").

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.Encoder = Shop.Json.Encoder;
});
var cfg = builder.Configuration;
var shop = new Shop(AppContext.BaseDirectory, cfg["SHOP_AES_KEY"] ?? "0123456789abcdef0123456789abcdef", cfg["SHOP_AES_IV"] ?? "abcdef9876543210");
var thumbnail = Shop.Png(90, 120, (x, y) => 230);

var app = builder.Build();
app.UsePathBase("/api");
app.UseRouting();
var gate = new SemaphoreSlim(1);   // one request at a time: the state is plain collections
app.Use(async (c, next) => { await gate.WaitAsync(); try { await next(); } finally { gate.Release(); } });

static string B(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}";
static IResult Err(int status, string code, string title, string detail) =>
    Results.Json(new { errors = new[] { new { status = status.ToString(), code, title, detail } } }, statusCode: status);
static async Task<IFormCollection> Form(HttpRequest r) => r.HasFormContentType ? await r.ReadFormAsync() : new FormCollection(null);
static string Token(HttpRequest r)
{
    var h = r.Headers.Authorization.ToString();
    // A replayed video url carries jwt_token more than once; the last one counts.
    return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h[7..].Trim() : r.Query["jwt_token"].LastOrDefault() ?? "";
}
Acct Me(HttpRequest r) => shop.Tokens.GetValueOrDefault(Token(r) ?? "");
IResult NoAuth() => Err(401, "unauthorized", "ورود", "لطفا ابتدا وارد حساب کاربری خود شوید");
IResult NotFound(string what) => Err(404, "not_found", "یافت نشد", what + " یافت نشد");
IResult Sms(Acct u, string via)
{
    u.Code = Shop.Digits(4);
    Console.WriteLine(via == "email" ? $"E-mail to {u.email}: code {u.Code}" : $"SMS to {u.mobile}: code {u.Code}");
    return Results.Json(new { sent = true });
}

// ---- catalogue ----

app.MapGet("/v1/all_categories", (HttpRequest r) => shop.Data.categories.Where(c => c.parent_id == null).Select(c => shop.CatJson(c, B(r))).ToList());

app.MapGet("/v1/categories/{id}", (string id, HttpRequest r) =>
    shop.Cat(id) is { } c ? Results.Json(shop.CatJson(c, B(r))) : NotFound("دسته‌بندی"));

app.MapGet("/v1/categories/{id}/products", (string id, string sort, int? skip, int? take, HttpRequest r) =>
{
    if (shop.Cat(id) is not { } c) return NotFound("دسته‌بندی");
    var ids = shop.Subtree(c).Select(x => x.id).ToHashSet();
    var list = shop.Data.products.Where(p => p.cat_ids.Any(ids.Contains));
    list = sort switch
    {
        "cheapest" => list.OrderBy(p => p.price),
        "top_rated" => list.OrderByDescending(p => p.Rank),
        _ => list.OrderByDescending(p => p.release_date),   // newest, server_default
    };
    return Results.Json(list.Skip(skip ?? 0).Take(take ?? int.MaxValue).Select(p => shop.ProdJson(p, B(r))).ToList());
});

app.MapGet("/v1/products/{id}", (string id, HttpRequest r) =>
    shop.Prod(id) is { } p ? Results.Json(shop.ProdJson(p, B(r))) : NotFound("محصول"));

app.MapGet("/v1/products/{id}/similar", (string id, HttpRequest r) =>
    shop.Prod(id) is { } p
        ? Results.Json(shop.Data.products.Where(x => x != p && x.cat_ids.Intersect(p.cat_ids).Any()).Select(x => shop.ProdJson(x, B(r))).ToList())
        : NotFound("محصول"));

app.MapGet("/v1/search", (string q, int? take, HttpRequest r) =>
{
    q ??= "";
    bool Has(string id) => shop.Data.people.Any(x => x.id == id && x.name.Contains(q));
    var products = shop.Data.products.Where(p => p.name.Contains(q) || p.authors.Any(Has) || p.translators.Any(Has));
    List<object> People(Func<Prod, List<string>> of) =>
        shop.Data.products.SelectMany(of).Distinct().Where(Has).Select(shop.PersonJson).ToList();
    return new
    {
        id = "0",
        products = products.Take(take ?? int.MaxValue).Select(p => shop.ProdJson(p, B(r))).ToList(),
        authors = People(p => p.authors),
        translators = People(p => p.translators),
    };
});

app.MapGet("/images/{id}.png", (string id) => Results.File(thumbnail, "image/png"));

// ---- account ----

app.MapPost("/v1/users/login", async (HttpRequest r) =>
{
    var f = await Form(r);
    string name = f["username"], password = f["password"];
    int fails = shop.Fails.GetValueOrDefault(name ?? "");
    bool captchaOk = true;
    if (fails >= 3)
    {
        var rand = f["captcha_rand"].ToString();
        rand = rand[(rand.LastIndexOf('/') + 1)..].Replace(".png", "");
        captchaOk = shop.Captchas.Remove(rand, out var answer) && answer == f["captcha"].ToString().Trim();
    }
    var u = shop.FindUser(name);
    if (captchaOk && u != null && u.password == password)
    {
        shop.Fails.Remove(name);
        return u.active ? Results.Json(new { token = shop.NewToken(u) })
                        : Err(403, "inactive", "need_resend", "حساب کاربری هنوز فعال نشده است");
    }
    shop.Fails[name ?? ""] = ++fails;
    if (fails < 3)
        return Err(401, "bad_login", "خطا", "نام کاربری یا رمز عبور نادرست است");
    var code = Shop.Digits(4);
    var id = Shop.Digits(8);
    shop.Captchas[id] = code;
    Console.WriteLine($"Captcha {id}: {code}");
    return Err(401, "need_captcha", "need_captcha", $"{B(r)}/v1/captcha/{id}.png");
});

app.MapGet("/v1/captcha/{rand}.png", (string rand) =>
    shop.Captchas.TryGetValue(rand, out var code) ? Results.File(Shop.DigitsPng(code), "image/png") : NotFound("تصویر"));

app.MapPost("/v1/users/register", async (HttpRequest r) =>
{
    var f = await Form(r);
    string username = f["username"], mobile = f["mobile"], password = f["password"];
    if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(mobile) || string.IsNullOrEmpty(password))
        return Err(400, "invalid", "خطا", "نام کاربری، رمز عبور و شماره‌ی همراه لازم است");
    if (shop.Data.users.Any(u => u.username == username || u.mobile == mobile))
        return Err(409, "duplicate", "خطا", "این نام کاربری یا شماره‌ی همراه قبلا ثبت شده است");
    var id = shop.NextId();
    var user = new Acct { id = id, username = username, password = password, name = f["name"], email = f["email"], mobile = mobile, ref_code = "R" + id, active = false };
    shop.Data.users.Add(user);
    return Sms(user, "mobile");
});

app.MapPost("/v1/users/verify", async (HttpRequest r) =>
{
    var f = await Form(r);
    var u = shop.FindUser(f["username"]);
    if (u == null || u.Code == null || u.Code != f["sms_token"])
        return Err(400, "bad_code", "خطا", "کد فعال‌سازی نادرست است");
    u.active = true;
    u.Code = null;
    return Results.Json(new { token = shop.NewToken(u) });
});

app.MapPost("/v1/forgotpass/step{n:int}", async (int n, HttpRequest r) =>
{
    var f = await Form(r);
    var u = shop.FindUser(f["username"]);
    if (u == null)
        return NotFound("کاربر");
    if (n == 1)
    {
        string m = u.mobile ?? "", e = u.email ?? "";
        int at = e.IndexOf('@');
        return Results.Json(new
        {
            mobile = m.Length > 4 ? m[..2] + new string('*', m.Length - 4) + m[^2..] : m,
            email = at > 0 ? e[..1] + "***" + e[at..] : e,
        });
    }
    if (n == 2)
        return Sms(u, f["key"]);
    if (u.Code == null || u.Code != f["sms_token"])
        return Err(400, "bad_code", "خطا", "کد وارد شده نادرست است");
    if (n == 3)
        return Results.Json(new { allowed = true });
    if (n != 4 || string.IsNullOrEmpty(f["password"]))
        return Err(400, "invalid", "خطا", "رمز عبور جدید لازم است");
    u.password = f["password"];
    u.active = true;
    u.Code = null;
    return Results.Json(new { token = shop.NewToken(u) });
});

app.MapGet("/v1/users/me", (HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    return Results.Json(new
    {
        u.id, u.name, u.mobile, u.email, meta_string = "{}", jwt_token = Token(r), u.ref_code, u.ref_by,
        Orders = shop.Orders.Where(o => o.owner == u).Select(o => shop.OrderJson(o, B(r))).ToList(),
    });
});

// ---- orders, scores, owned products, gifts ----

async Task<IResult> SaveOrder(HttpRequest r, string id)
{
    if (Me(r) is not { } u) return NoAuth();
    var order = shop.Orders.FirstOrDefault(o => o.owner == u && (id == null ? o.status == "in_progress" : o.id == id));
    if (id != null && order == null) return NotFound("سفارش");
    if (order?.status == "done") return Err(409, "order_done", "خطا", "سفارش پرداخت‌شده قابل تغییر نیست");
    var f = await Form(r);
    var products = new List<Prod>();
    foreach (var pid in f["product_ids"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Distinct())
    {
        if (shop.Prod(pid) is not { } p) return NotFound("محصول " + pid);
        products.Add(p);
    }
    if (order == null)
        shop.Orders.Add(order = new Order { id = shop.NextId(), rand = Shop.Digits(8), owner = u });
    order.products = products;
    return Results.Json(shop.OrderJson(order, B(r)));
}
app.MapPost("/v1/orders", (HttpRequest r) => SaveOrder(r, null));
app.MapPost("/v1/orders/{id}", (string id, HttpRequest r) => SaveOrder(r, id));

app.MapGet("/v1/orders/{id}", (string id, HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    return shop.Orders.FirstOrDefault(o => o.owner == u && o.id == id) is { } o ? Results.Json(shop.OrderJson(o, B(r))) : NotFound("سفارش");
});

if (cfg["SHOP_TEST_PAYMENTS"] == "1")
    app.MapPost("/v1/test/orders/{id}/pay", (string id, HttpRequest r) =>
    {
        if (Me(r) is not { } u) return NoAuth();
        if (shop.Orders.FirstOrDefault(o => o.owner == u && o.id == id && o.status == "in_progress") is not { } o) return NotFound("سفارش");
        o.status = "done";
        u.GivenAway.ExceptWith(o.products);
        return Results.Json(shop.OrderJson(o, B(r)));
    });

app.MapPost("/v1/scores", async (HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    var f = await Form(r);
    if (shop.Prod(f["product_id"]) is not { } p) return NotFound("محصول");
    if (!shop.Bought(u).Contains(p)) return Err(403, "not_bought", "توجه", "فقط خریداران این محصول می‌توانند امتیاز دهند");
    if (!double.TryParse(f["rank"], System.Globalization.CultureInfo.InvariantCulture, out var rank) || rank < 1 || rank > 5)
        return Err(400, "invalid", "خطا", "امتیاز باید بین ۱ تا ۵ باشد");
    var s = new Score { id = shop.NextId(), product_id = p.id, rank = rank, comment = f["comment"].ToString(), date = Shop.PersianToday(), user_name = u.name };
    p.Scores.Add(s);
    return Results.Json(Shop.ScoreJson(s));
});

app.MapGet("/v1/my_products", (string archived, HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    var list = shop.Bought(u).Where(p => archived == null || u.Archived.Contains(p) == (archived == "1"));
    return Results.Json(list.Select(p => shop.ProdJson(p, B(r))).ToList());
});

app.MapPost("/v1/my_products/{id}/archive", (string id, HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    if (shop.Bought(u).FirstOrDefault(p => p.id == id) is not { } p) return Err(403, "not_bought", "توجه", "این محصول در فهرست محصولات شما نیست");
    if (!u.Archived.Remove(p)) u.Archived.Add(p);
    return Results.Json(new { archived = u.Archived.Contains(p) });
});

app.MapPost("/v1/send_gift", async (HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    var f = await Form(r);
    if (shop.Prod(f["product_id"]) is not { } p) return NotFound("محصول");
    if (!shop.Bought(u).Contains(p)) return Err(403, "not_bought", "توجه", "فقط محصولی را که خریده‌اید می‌توانید هدیه دهید");
    if (shop.Data.users.FirstOrDefault(x => x.mobile == f["mobile"]) is not { } to) return NotFound("کاربری با این شماره");
    u.GivenAway.Add(p);
    to.GivenAway.Remove(p);
    to.Gifts.Add(p);
    Console.WriteLine($"SMS to {to.mobile}: {u.name} gave you \"{p.name}\"");
    return Results.Json(new { sent = true });
});

// ---- files ----

app.MapGet("/v1/files/{id}", (string id, HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    var (f, p) = shop.FindFile(id);
    if (f == null) return NotFound("فایل");
    if (!shop.Bought(u).Contains(p) && !u.Trials.Add(f.id))
        return Err(403, "trial_used", "توجه", "امکان بررسی مجدد این فایل وجود ندارد. لطفا ابتدا محصول را خریداری نمایید");
    var ext = f.original_extension;
    return ext switch
    {
        "pdf" or "mp3" => Results.File(Shop.Zip(shop.Entry(f.id, ext)), "application/zip", f.id + ".zip"),
        "zip" => Results.File(Shop.Zip(p.files.Where(x => x.related_file_id == f.id).Select(x => shop.Entry(x.id, x.original_extension))
                    .Prepend(shop.Entry(f.id, "pdf")).ToArray()), "application/zip", f.id + ".zip"),
        "epub" => Results.File(shop.Samples["epub"], "application/epub+zip", f.id + ".epub"),
        _ => Results.File(shop.Samples[ext], "video/mp4", f.id + "." + ext),
    };
});

app.MapGet("/v1/files/{id}/check_trial", (string id, HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    var (f, p) = shop.FindFile(id);
    if (f == null) return NotFound("فایل");
    if (u.VideoGrants.ContainsKey(f.id))
        return Results.Json(new { allowed = false, detail = "امکان بررسی مجدد این فایل وجود ندارد. لطفا ابتدا محصول را خریداری نمایید" });
    u.VideoGrants[f.id] = DateTime.UtcNow.AddMinutes(p.review_time);
    return Results.Json(new { allowed = true });
});

app.MapGet("/v1/files/{id}/stream", (string id, HttpRequest r) =>
{
    if (Me(r) is not { } u) return NoAuth();
    var (f, p) = shop.FindFile(id);
    if (f == null || f.original_extension != "mp4") return NotFound("فایل");
    bool trial = u.VideoGrants.TryGetValue(f.id, out var until) && until > DateTime.UtcNow;
    if (!trial && !shop.Bought(u).Contains(p))
        return Err(403, "not_bought", "توجه", "لطفا ابتدا محصول را خریداری نمایید");
    return Results.File(shop.Samples["mp4"], "video/mp4", enableRangeProcessing: true);
});

app.Run();
