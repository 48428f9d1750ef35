using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using Hypermedia.Sample.Data;
using Hypermedia.Sample.Resources;
using WpfApplication1;
using Xceed.Wpf.Toolkit;

namespace Hypermedia.Sample.Client
{
    /// <summary>
    /// Calls the shop's web API at Base.Baseurl with the user's bearer token and shows the answers
    /// in the client's controls.
    /// </summary>
    public class HypermediaSampleClient
    {
        /// <summary>
        /// Products asked for at a time, for one list row or one search.
        /// </summary>
        private const int PageSize = 14;

        private readonly string _baseUrl;
        private readonly HttpClient _httpClient = new HttpClient();

        public string SearchText { get; set; }

        /// <summary>
        /// An empty token falls back to the token of the signed-in session.
        /// </summary>
        public HypermediaSampleClient(string baseUrl, string token)
        {
            _baseUrl = baseUrl;
            if (string.IsNullOrEmpty(token))
            {
                token = User.token;
            }
            if (!string.IsNullOrEmpty(token))
            {
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
        }

        /// <summary>
        /// Reads the JSON answer of a GET into T. Not found gives null; other server errors are
        /// shown and give null too.
        /// </summary>
        private async Task<T> GetAsync<T>(string path, CancellationToken cancellationToken = default) where T : class
        {
            var response = await _httpClient.GetAsync(_baseUrl + path, cancellationToken);
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            if (!response.IsSuccessStatusCode)
            {
                Base.handleJSONErrorAsync(response);
                return null;
            }
            return new JavaScriptSerializer().Deserialize<T>(await response.Content.ReadAsStringAsync());
        }

        private Task<HttpResponseMessage> PostAsync(string path, Dictionary<string, string> values, CancellationToken cancellationToken = default)
            => _httpClient.PostAsync(_baseUrl + path, new FormUrlEncodedContent(values), cancellationToken);

        private async Task<List<ProductResource>> GetCategoryProductsAsync(string categoryId, string sort, int skip, CancellationToken cancellationToken)
            => await GetAsync<List<ProductResource>>("v1/categories/" + categoryId + "/products?sort=" + Uri.EscapeDataString(sort)
                + "&skip=" + skip + "&take=" + PageSize, cancellationToken) ?? new List<ProductResource>();

        /// <summary>
        /// Replaces what layoutRoot shows with the given controls, one grid row each.
        /// </summary>
        public static void ShowInLayout(Grid layoutRoot, params UIElement[] items)
        {
            layoutRoot.Children.Clear();
            layoutRoot.RowDefinitions.Clear();
            for (int i = 0; i < items.Length; i++)
            {
                layoutRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                if (items[i] is ucProductsContainer container)
                {
                    // A product opened from a similar list is shown in this grid.
                    container._LayoutRoot_main = layoutRoot;
                }
                items[i].SetValue(Grid.RowProperty, i);
                layoutRoot.Children.Add(items[i]);
            }
        }

        /// <summary>
        /// Category and search lists are neither the cart nor the user's products.
        /// </summary>
        private static void ShowProductLists(Grid layoutRoot, params UIElement[] items)
        {
            MyDataTemplateSelector.isCart = false;
            MyDataTemplateSelector.isMyProducts = false;
            ShowInLayout(layoutRoot, items);
        }

        /// <summary>
        /// Without a sort key, shows the category's page: a row for each of its sorts and each of
        /// its sub-categories. With a sort key, or "server_default", shows that one list from
        /// skip on, after the products already shown.
        /// </summary>
        public async Task GetProductsAsync(string categoryId, KeyValuePair<string, string> sort, ListBox listBox, StackPanel stackPanel, Grid layoutRoot, bool isListLoad, int skip,
            CancellationToken cancellationToken = default, BusyIndicator busyIndicator = null, IReadOnlyList<ProductResource> shown = null)
        {
            try
            {
                CategoryResource category = await GetAsync<CategoryResource>("v1/categories/" + categoryId, cancellationToken);
                if (category == null)
                {
                    System.Windows.MessageBox.Show("دسته بندی یافت نشد");
                    return;
                }
                var containers = new List<ucProductsContainer>();
                if (sort.Key == null)
                {
                    foreach (var item in category.sortsList)
                    {
                        containers.Add(new ucProductsContainer(item, await GetCategoryProductsAsync(category.id, item.Key, 0, cancellationToken), layoutRoot, isListLoad, category));
                    }
                    foreach (var item in category.catsList)
                    {
                        containers.Add(new ucProductsContainer(item, await GetCategoryProductsAsync(item.Key, "server_default", 0, cancellationToken), layoutRoot, isListLoad,
                            new CategoryResource { id = item.Key, name = item.Value }));
                    }
                }
                else
                {
                    var products = new List<ProductResource>(shown ?? new List<ProductResource>());
                    products.AddRange(await GetCategoryProductsAsync(category.id, sort.Key, skip, cancellationToken));
                    containers.Add(new ucProductsContainer(sort, products, layoutRoot, isListLoad, category));
                }
                ShowProductLists(layoutRoot, containers.ToArray());
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                if (busyIndicator != null)
                {
                    busyIndicator.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// The product with its files, scores and people, or null when there is none. Offline, it
        /// comes from the saved list of bought products.
        /// </summary>
        public async Task<ProductResource> GetProductByIdAsync(int id, ListBox listBox, BusyIndicator busyIndicator)
        {
            busyIndicator.IsBusy = true;
            if (User.oflineMyProducts != null)
            {
                return User.oflineMyProducts.Cast<ProductResource>().FirstOrDefault(p => p.id == id.ToString());
            }
            return await GetAsync<ProductResource>("v1/products/" + id + "?include=files,scores,authors,translators,publisher");
        }

        public async void GetSimilarProductsAsync(ProductResource product, ListBox listBox, StackPanel stackPanel, Grid grdSimilars, bool isListLoad, Grid ancestor,
            CancellationToken cancellationToken, BusyIndicator busyIndicator)
        {
            try
            {
                List<ProductResource> products = await GetAsync<List<ProductResource>>("v1/products/" + product.id + "/similar", cancellationToken);
                if (products != null && products.Count > 0)
                {
                    var similars = new ucProductsContainer(new KeyValuePair<string, string>("similar", "محصولات مشابه"), products, grdSimilars, isListLoad,
                        new CategoryResource { id = product.cat_key }, true);
                    similars._LayoutRoot_main = ancestor;
                    grdSimilars.Children.Add(similars);
                }
            }
            catch (Exception)
            {
                // The product is shown without similar products when they cannot be had.
            }
        }

        private string SearchPath(int take)
            => "v1/search?q=" + Uri.EscapeDataString(SearchText) + "&take=" + take;

        /// <summary>
        /// Shows the products found, and names the authors and translators found in the title.
        /// </summary>
        public async void Search(string text, Grid layoutRoot)
        {
            try
            {
                SearchText = text;
                SearchResource found = await GetAsync<SearchResource>(SearchPath(PageSize));
                if (found == null)
                {
                    return;
                }
                string title = "نتایج جستجو: " + text;
                var people = found.authors.Concat(found.translators).Select(user => user.name).Distinct().ToList();
                if (people.Count > 0)
                {
                    title += " (" + string.Join("، ", people) + ")";
                }
                // Back from the results goes to the first category.
                var results = new ucProductsContainer(new KeyValuePair<string, string>(text, title), found.products, layoutRoot, true, new CategoryResource { id = "" });
                results._searchText = text;
                ShowProductLists(layoutRoot, results);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        public async Task<List<ProductResource>> MoreItems_GetFilterSearchProductsAsync(CancellationToken cancellationToken)
        {
            SearchResource found = await GetAsync<SearchResource>(SearchPath(100), cancellationToken);
            return found == null ? new List<ProductResource>() : found.products.ToList();
        }

        /// <summary>
        /// Loads the signed-in user, the orders and the bought products into clsHelper, and saves
        /// the bought list for offline use. Without a valid token it opens the sign-in window when
        /// showLogin is set.
        /// </summary>
        public async Task checkLogin(bool showLogin = true)
        {
            try
            {
                var response = await _httpClient.GetAsync(_baseUrl + "v1/users/me");
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    if (showLogin)
                    {
                        new wLogin().ShowDialog();
                    }
                    return;
                }
                if (!response.IsSuccessStatusCode)
                {
                    Base.handleJSONErrorAsync(response);
                    return;
                }
                var serializer = new JavaScriptSerializer();
                UserResource user = serializer.Deserialize<UserResource>(await response.Content.ReadAsStringAsync());
                clsHelper.currentUser = user;
                clsHelper.doneOrders = user.Orders.Where(order => order.status == "done").ToList();
                clsHelper.inprogressOrder = user.Orders.FirstOrDefault(order => order.status == "in_progress") ?? new OrderResource();
                clsHelper.boughtProducts = await GetAsync<List<ProductResource>>("v1/my_products");
                User.WriteOflineRegistery(serializer.Serialize(clsHelper.boughtProducts));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The user's bought products, archived or not.
        /// </summary>
        public Task<List<ProductResource>> GetMyProductsAsync(bool archived)
            => GetAsync<List<ProductResource>>("v1/my_products?archived=" + (archived ? "1" : "0"));

        private static Dictionary<string, string> OrderValues(OrderResource order)
            => new Dictionary<string, string>
            {
                { "product_ids", string.Join(",", order.products.Select(product => product.id)) },
            };

        /// <summary>
        /// Writes the server's id, state and totals into the order.
        /// </summary>
        private static async Task ReadOrderAsync(HttpResponseMessage response, OrderResource order)
        {
            OrderResource saved = new JavaScriptSerializer().Deserialize<OrderResource>(await response.Content.ReadAsStringAsync());
            order.id = saved.id;
            order.status = saved.status;
            order.rand = saved.rand;
            order.sum_price = saved.sum_price;
            order.base_price = saved.base_price;
            order.discount_price = saved.discount_price;
            order.final_price = saved.final_price;
            order.base_priced = saved.base_priced;
            order.discount_priced = saved.discount_priced;
            order.final_priced = saved.final_priced;
        }

        public async Task<HttpResponseMessage> CreateAsync(OrderResource order)
        {
            var response = await PostAsync("v1/orders", OrderValues(order));
            if (response.IsSuccessStatusCode)
            {
                await ReadOrderAsync(response, order);
            }
            else
            {
                Base.handleJSONErrorAsync(response);
            }
            return response;
        }

        public Task<OrderResource> GetOrderByIdAsync(string id, CancellationToken cancellationToken = default)
            => GetAsync<OrderResource>("v1/orders/" + id, cancellationToken);

        /// <summary>
        /// Sends the order's products; on success the server's totals are written into the order.
        /// The caller reports a refusal.
        /// </summary>
        public async Task<HttpResponseMessage> UpdateAsync(OrderResource order, CancellationToken cancellationToken = default)
        {
            var response = await PostAsync("v1/orders/" + order.id, OrderValues(order), cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                await ReadOrderAsync(response, order);
            }
            return response;
        }

        /// <summary>
        /// Sends a rank and comment for a product; null when the server refuses it.
        /// </summary>
        public async Task<ScoreResource> CreateAsync(ScoreResource score, CancellationToken cancellationToken)
        {
            var values = new Dictionary<string, string>
            {
                { "rank", score.rank.ToString(CultureInfo.InvariantCulture) },
                { "product_id", score.OwnerProductId },
            };
            if (score.comment != null)
            {
                values.Add("comment", score.comment);
            }
            var response = await PostAsync("v1/scores", values, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                Base.handleJSONErrorAsync(response);
                return null;
            }
            return new JavaScriptSerializer().Deserialize<ScoreResource>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Archives one of the user's products, or restores an archived one; true when the server
        /// agreed. Its caller needs the answer at once, so it waits for it.
        /// </summary>
        public bool SetArchivedAsync(string productId, CancellationToken cancellationToken)
        {
            var response = PostAsync("v1/my_products/" + productId + "/archive", new Dictionary<string, string>(), cancellationToken).Result;
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            Base.handleJSONErrorAsync(response);
            return false;
        }

        /// <summary>
        /// Asks whether a trial viewing of the video is allowed and, if so, plays it.
        /// </summary>
        public async void checkVideo(FileResource file, ProductResource product, bool isTrial)
        {
            try
            {
                var response = await _httpClient.GetAsync(file.check_trial_url);
                if (!response.IsSuccessStatusCode)
                {
                    Base.handleJSONErrorAsync(response);
                    return;
                }
                var result = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(await response.Content.ReadAsStringAsync());
                if ((bool)result["allowed"])
                {
                    product.saveThumbnail();
                    new frmPlayVideo(file.direct_url + "&jwt_token=" + clsHelper.currentUser.jwt_token, isTrial, file, product).ShowDialog();
                }
                else
                {
                    System.Windows.MessageBox.Show(result["detail"].ToString());
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
