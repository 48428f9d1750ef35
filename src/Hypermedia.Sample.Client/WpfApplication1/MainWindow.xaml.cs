using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using Hypermedia.Sample.Client;
using Hypermedia.Sample.Data;
using Hypermedia.Sample.Resources;

namespace WpfApplication1
{
    /// <summary>
    /// The category tree, search, sign-in, cart and the user's products around one page area:
    /// LayoutRoot, in a StackPanel in a ScrollViewer, as the product controls expect.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            clsHelper.btnCartCaption = btnCart;
            ccSearch.Content = new ucSearchandView(new ListBox(), LayoutRoot, new WrapPanel());
        }

        private HypermediaSampleClient NewClient() => new HypermediaSampleClient(Base.Baseurl, User.token);

        /// <summary>
        /// Signs in with the saved token. When the server cannot be reached, the bought products
        /// saved at the last sign-in are shown instead, and open from the files in Data\.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            User.token = User.ReadRegistery();
            try
            {
                await new HttpClient { Timeout = TimeSpan.FromSeconds(15) }.GetAsync(Base.Baseurl);
            }
            catch (Exception)
            {
                string saved = User.ReadOflineRegistery();
                var products = saved.Length > 0 && saved != "NULL"
                    ? new JavaScriptSerializer().Deserialize<List<ProductResource>>(saved)
                    : new List<ProductResource>();
                User.oflineMyProducts = products;
                HypermediaSampleClient.ShowInLayout(LayoutRoot, new ucProductsContainer(new KeyValuePair<string, string>(null, "محصولات من (بدون اتصال)"), products, LayoutRoot, false, new CategoryResource { id = "" }));
                return;
            }
            new Category().GetAllCategoriesAsync(tvCategories);
            await NewClient().checkLogin(false);
            ShowUserName();
        }

        private void ShowUserName()
        {
            if (clsHelper.currentUser.name != null)
            {
                btnLogin.Content = clsHelper.currentUser.name;
            }
        }

        private void tvCategories_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The root item has no category id.
            if ((e.NewValue as TreeViewItem)?.Tag is string categoryId)
            {
                NewClient().GetProductsAsync(categoryId, default(KeyValuePair<string, string>), new ListBox(), new StackPanel(), LayoutRoot, true, 0);
            }
        }

        private async void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            new wLogin().ShowDialog();
            // Activation and password recovery store a token without loading the user.
            await NewClient().checkLogin(false);
            ShowUserName();
        }

        /// <summary>
        /// The in-progress order's products, removable, with the order's totals.
        /// </summary>
        private async void btnCart_Click(object sender, RoutedEventArgs e)
        {
            await NewClient().checkLogin();
            if (clsHelper.currentUser.id == null)
            {
                return;
            }
            ShowUserName();
            MyDataTemplateSelector.isMyProducts = false;
            MyDataTemplateSelector.isCart = true;
            var price = new ucShowPrice(clsHelper.inprogressOrder);
            var cart = new ucProductsContainer(new KeyValuePair<string, string>(null, "سبد خرید"),
                clsHelper.inprogressOrder.products?.ToList() ?? new List<ProductResource>(), LayoutRoot, false, new CategoryResource { id = "" }, false, price);
            HypermediaSampleClient.ShowInLayout(LayoutRoot, cart, price);
        }

        private void btnMyProducts_Click(object sender, RoutedEventArgs e)
        {
            ShowMyProductsAsync(false, "محصولات من");
        }

        private void btnArchive_Click(object sender, RoutedEventArgs e)
        {
            ShowMyProductsAsync(true, "بایگانی من");
        }

        /// <summary>
        /// The user's bought products, archived or not, each with its archive or restore button.
        /// </summary>
        private async void ShowMyProductsAsync(bool archived, string title)
        {
            await NewClient().checkLogin();
            if (clsHelper.currentUser.id == null)
            {
                return;
            }
            ShowUserName();
            // A sign-in during checkLogin changes the token, so the list's client is made after it.
            List<ProductResource> products = await NewClient().GetMyProductsAsync(archived);
            MyDataTemplateSelector.isCart = false;
            MyDataTemplateSelector.isMyProducts = true;
            MyDataTemplateSelector.isArchive = archived;
            HypermediaSampleClient.ShowInLayout(LayoutRoot, new ucProductsContainer(new KeyValuePair<string, string>(null, title), products ?? new List<ProductResource>(), LayoutRoot, false, new CategoryResource { id = "" }));
        }
    }
}
