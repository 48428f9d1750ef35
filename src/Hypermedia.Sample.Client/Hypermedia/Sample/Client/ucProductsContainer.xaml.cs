/*
 * A WPF user control that shows a list of ProductResource items in a ListBox and handles the
 * actions on each item: opening a product, removing it from the in-progress order, archiving it,
 * and loading more items for the current category or search. The constructor fixes the data
 * source, the layout grids and the panel style. Every later handler reads that state and the
 * shared `_client` field. Product actions find their BusyIndicator as the clicked button's direct
 * parent, so the item template must nest each button directly inside one. Results are shown either
 * by rebinding `lstBxMain.ItemsSource` or by adding new controls to the layout grids passed in.
 */
using Hypermedia.Sample.Data;
using Hypermedia.Sample.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfApplication1;
using Xceed.Wpf.Toolkit;

namespace Hypermedia.Sample.Client
{
    /// <summary>
    /// Interaction logic for ucProductsContainer.xaml
    /// </summary>
    public partial class ucProductsContainer : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Public flags set by callers. `_isListLoad` is the only one this class reads: it picks
        /// the items panel and decides whether "more" requests pass the current item count as an
        /// offset.
        /// </summary>
        public bool _isMoreProductsClicked = false;
        /// <summary>
        /// Key and display value of the current category or sort. A null Value leaves the title
        /// unchanged, and a "server_default" Value is never shown as the title.
        /// </summary>
        private KeyValuePair<string, string> _category;
        public bool _isListLoad = false;
        public bool areCartProduct = false;

        /// <summary>
        /// Outer grid that similar-product views add their product control to. Mouse-wheel
        /// forwarding also prefers it over `_LayoutRoot` when it is set.
        /// </summary>
        public Grid _LayoutRoot_main;
        private Grid _LayoutRoot;
        /// <summary>
        /// Category that the list belongs to. Its id is stamped on opened products and chooses the
        /// category reloaded by Back, and its `sortsList` decides which branch a title click takes.
        /// </summary>
        private CategoryResource _parentCat;
        ucShowPrice _thePrice;
        /// <summary>
        /// The list the constructor settled on, after any cut to 14 items. Its Count serves as the
        /// offset for list-mode "more" requests, and archiving only runs while it is non-null.
        /// </summary>
        private IReadOnlyList<ProductResource> _products;
        private bool IsSimilarProducts = false;
        /// <summary>
        /// With `isSimilarProducts`, at most the first 14 products are kept and the More and Back
        /// buttons are hidden. For example, 20 products give 14 shown. When
        /// `Data.User.oflineMyProducts` is non-null, it replaces the binding and is copied into
        /// `clsHelper.boughtProducts`. `_products` still holds the passed list.
        /// </summary>
        public ucProductsContainer(KeyValuePair<string, string> cat, IReadOnlyList<ProductResource> products, Grid LayoutRoot, bool isListLoad, CategoryResource parentCat, bool isSimilarProducts = false, ucShowPrice thePrice = null)
        {
            this.IsSimilarProducts = isSimilarProducts;
            InitializeComponent();
            var backImageUrl = new Uri("pack://application:,,,/Resources/return2.png");
            if (!isSimilarProducts)
            {
                imgBtnBack.ImageSource = new BitmapImage(backImageUrl);
            }
            else
            {
                // The counter stops adding at 14, but the loop still walks the whole input.
                List<ProductResource> firstProducts = new List<ProductResource>();

                int productPosition = 1;
                foreach (var item in products)
                {
                    if (productPosition <= 14)
                    {

                        firstProducts.Add(item);
                        productPosition++;
                    }

                }

                // Reassigning the parameter makes every later use in the constructor, including
                // `_products`, see the shortened list.
                products = firstProducts;
                btnMore.Visibility = Visibility.Collapsed;
                btnBack.Visibility = Visibility.Collapsed;
            }
            _isListLoad = isListLoad;
            _category = cat;
            // The title label is only overwritten for a real category name, so the XAML default
            // stays for a null value or the "server_default" marker.
            if (cat.Value != null)
            {
                if (!cat.Value.Equals("server_default"))
                {
                    lbCatsTitle.Content = cat.Value;
                }
            }
            this.lstBxMain.ItemsSource = products;
            this._LayoutRoot = LayoutRoot;
            setListboxViewType();
            this._products = products;
            InitializeComponent();

            if (!isSimilarProducts)
            {
                imgBtnBack.ImageSource = new BitmapImage(backImageUrl);
                lbCatsTitle.IsEnabled = true;
            }
            else
            {

                this.IsSimilarProducts = true;
                lbCatsTitle.IsEnabled = false;
            }
            this._parentCat = parentCat;
            // A non-null offline product list wins over the passed products for display. It also
            // rebuilds `clsHelper.boughtProducts` as a fresh copy, dropping whatever list was
            // there before.
            if (Data.User.oflineMyProducts != null)
            {
                WpfApplication1.MyDataTemplateSelector.isMyProducts = false;
                clsHelper.boughtProducts = new List<ProductResource>();
                foreach (ProductResource item in Data.User.oflineMyProducts)
                {
                    clsHelper.boughtProducts.Add(item);
                }
                this.lstBxMain.ItemsSource = Data.User.oflineMyProducts;
            }
            else
            {
                this.lstBxMain.ItemsSource = products;
            }

            // The same panel choice as `setListboxViewType`, made again so it holds after the
            // second `InitializeComponent`.
            if (this._isListLoad)
            {
                this.lstBxMain.ItemsPanel = (ItemsPanelTemplate)this.Resources["List_View_Template"];
            }
            else
            {
                this.lstBxMain.ItemsPanel = (ItemsPanelTemplate)this.Resources["Cat_View_Template"];
            }
            // A null `thePrice` leaves `_thePrice` unset, so removing items then skips the price
            // labels.
            if (thePrice != null)
            {
                _thePrice = thePrice;
            }
            if (!isSimilarProducts)
            {
                imgBtnBack.ImageSource = new BitmapImage(backImageUrl);
            }
            else
            {

                this.IsSimilarProducts = true;
            }

        }
        /// <summary>
        /// The setter only shows or collapses the Back button. The getter returns true whatever was
        /// last set.
        /// </summary>
        public bool IsBackPossible
        {
            set
            {
                if (value == true)
                {
                    this.btnBack.Visibility = Visibility.Visible;
                }
                else
                {
                    this.btnBack.Visibility = Visibility.Collapsed;
                }
            }
            get { return true; }
        }
        /// <summary>
        /// The list layout uses "List_View_Template" and the category grid uses
        /// "Cat_View_Template". Both keys must exist in this control's resources, or the lookup
        /// returns null and the cast yields no panel.
        /// </summary>
        public void setListboxViewType()
        {
            if (_isListLoad)
            {
                this.lstBxMain.ItemsPanel = (ItemsPanelTemplate)this.Resources["List_View_Template"];
            }
            else
            {
                this.lstBxMain.ItemsPanel = (ItemsPanelTemplate)this.Resources["Cat_View_Template"];
            }

        }

        /// <summary>
        /// Built when the field initializes, before the constructor body, with an empty second
        /// argument. It is shared by the open, title and archive actions, and the title click sets
        /// its SearchText.
        /// </summary>
        HypermediaSampleClient _client = new HypermediaSampleClient(Base.Baseurl, "");
        /// <summary>
        /// When non-empty, a title click fetches more search results instead of more category
        /// products.
        /// </summary>
        public string _searchText = "";

        private void lstBxMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// view the product.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Not awaited. Errors are caught inside `btnMoreClickedAsync` and shown in a message
            // box.
            btnMoreClickedAsync(sender);
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            btnRemoveClickedAsync(sender);
        }
        /// <summary>
        /// Opens the clicked product in a `ucProduct` dialog. The button's Tag must hold the
        /// numeric product id, and its parent must be a BusyIndicator. The wait cursor set here is
        /// reset to the arrow in the finally block, whatever the outcome.
        /// </summary>
        private async Task btnMoreClickedAsync(object sender)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            BusyIndicator clickedIndicator = (BusyIndicator)((Button)sender).Parent;

            // `Dispatcher.Invoke` with an async lambda returns that lambda's Task. Awaiting it
            // keeps the cursor and busy handling tied to the real end of the request.
            await this.Dispatcher.Invoke(async () =>
            {
                try
                {

                    // `int.Parse` throws on a non-numeric Tag, and the catch below shows that as a
                    // message.
                    ProductResource theProduct = await _client.GetProductByIdAsync(int.Parse(((Button)sender).Tag.ToString()), lstBxMain, clickedIndicator);

                    if (theProduct != null)
                    {
                        // Stamps the container's category on the product before it is handed to
                        // `ucProduct`.
                        theProduct.cat_key = this._parentCat.id;
                        this.lstBxMain.ItemsPanel = (ItemsPanelTemplate)this.Resources["Cat_View_Template"];
                        Client.ucProduct uc = new Client.ucProduct(theProduct, this._LayoutRoot, _LayoutRoot_main);
                        // A similar-products list sits inside another product view, so its dialog
                        // goes to the outer `_LayoutRoot_main` and is flagged `isSimilar`. Other
                        // lists use `_LayoutRoot`.
                        if (this.IsSimilarProducts)
                        {
                            uc.isSimilar = this.IsSimilarProducts;
                            this._LayoutRoot_main.Children.Add(uc);
                        }else
                        {
                            this._LayoutRoot.Children.Add(uc);
                        }
                        // The dialog gets the hosting window as its parent before it is shown.
                        var parent = Window.GetWindow(this);
                        uc.SetParent(parent);
                        uc.ShowHandlerDialog();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("محصول یافت نشد");
                    }

                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
                finally
                {

                    clickedIndicator.IsBusy = false;
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            });

        }


        /// <summary>
        /// Removes the clicked product from the in-progress order on the server. It checks the
        /// login, refetches the product and reloads the order by its id. It then drops the first
        /// entry whose id matches, sends the update and, on success, rebinds the list and refreshes
        /// the price labels. The busy flag is cleared in every path, including the finally block,
        /// which also checks the login again.
        /// </summary>
        private async Task btnRemoveClickedAsync(object sender)
        {
            BusyIndicator clickedIndicator = ((BusyIndicator)((Button)sender).Parent);
            try
            {
                ((BusyIndicator)((Button)sender).Parent).IsBusy = true;

                // This client and the later ones are built with the token read from the registry.
                // The shared `_client` is built with an empty one.
                HypermediaSampleClient client = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                await client.checkLogin(false);
                ProductResource theProduct = await _client.GetProductByIdAsync(int.Parse(((Button)sender).Tag.ToString()), lstBxMain, clickedIndicator);
                if (theProduct != null)
                {
                    HypermediaSampleClient newClient = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                    // The order is reloaded from the server first, so the removal works on the
                    // server's current product list and not a stale local copy.
                    string theinProgressId = WpfApplication1.clsHelper.inprogressOrder.id;
                    WpfApplication1.clsHelper.inprogressOrder = await newClient.GetOrderByIdAsync(theinProgressId, default(System.Threading.CancellationToken));

                    if (WpfApplication1.clsHelper.inprogressOrder != null)
                    {



                        // `idx1` tracks the foreach position so `RemoveAt` hits the matched entry.
                        // It goes up only on entries that don't match.
                        int idx1 = 0;
                        foreach (ProductResource itemPrd in WpfApplication1.clsHelper.inprogressOrder.products)
                        {
                            if (itemPrd.id == theProduct.id)
                            {
                                clsHelper.inprogressOrder.products.RemoveAt(idx1);
                                HypermediaSampleClient client2 = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                                // The whole order, minus the removed product, is sent back. The
                                // price labels below then read the totals from
                                // `clsHelper.inprogressOrder`.
                                var res = await client2.UpdateAsync(clsHelper.inprogressOrder, default(System.Threading.CancellationToken));
                                if (res.IsSuccessStatusCode)
                                {
                                    if (WpfApplication1.clsHelper.inprogressOrder != null)
                                    {

                                        ((BusyIndicator)((Button)sender).Parent).IsBusy = false;


                                        // Rebinding to the order's product list shows the list
                                        // without the removed item.
                                        this.lstBxMain.ItemsSource = clsHelper.inprogressOrder.products;
                                        System.Windows.Forms.MessageBox.Show("محصول از سبد خرید حذف گردید");
                                        if (_thePrice != null)
                                        {
                                            HypermediaSampleClient newClient1 = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                                            await newClient1.checkLogin(false);

                                            // Toman totals and dollar totals, the fields ending in
                                            // d, are the server's, written into the order by the
                                            // update.
                                            _thePrice.tbfinal_price.Text = "قیمت نهایی: " + WpfApplication1.clsHelper.inprogressOrder.final_price.ToString() + "تومان";

                                            _thePrice.tbbase_price.Text = "قیمت پایه: " + WpfApplication1.clsHelper.inprogressOrder.base_price.ToString() + "تومان";
                                            _thePrice.tbdiscount_price.Text = "تخفیف: " + WpfApplication1.clsHelper.inprogressOrder.discount_price.ToString() + "تومان";
                                            _thePrice.tbfinal_priced.Text = "قیمت نهایی: " + WpfApplication1.clsHelper.inprogressOrder.final_priced.ToString() + "دلار";

                                            _thePrice.tbbase_priced.Text = "قیمت پایه: " + WpfApplication1.clsHelper.inprogressOrder.base_priced.ToString() + "دلار";
                                            _thePrice.tbdiscount_priced.Text = "تخفیف: " + WpfApplication1.clsHelper.inprogressOrder.discount_priced.ToString() + "دلار";
                                        }
                                    }
                                    else
                                    {
                                        ((BusyIndicator)((Button)sender).Parent).IsBusy = false;
                                        System.Windows.Forms.MessageBox.Show("سفارش مورد نظر یافت نشد");
                                    }

                                }
                                else
                                {

                                    ((BusyIndicator)((Button)sender).Parent).IsBusy = false;
                                    // A non-success update shows the HTTP reason phrase. The local
                                    // order object has already lost the product at this point.
                                    System.Windows.Forms.MessageBox.Show(res.ReasonPhrase);

                                }
                                // Stops after the first match, so the foreach never advances over
                                // the list it just changed. Duplicate entries of the same product
                                // are removed one per click.
                                break;
                            }
                            idx1++;

                        }

                    }
                }


            }
            catch (Exception ex)
            {
                ((BusyIndicator)((Button)sender).Parent).IsBusy = false;
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                HypermediaSampleClient newClient = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                await newClient.checkLogin(false);
                ((BusyIndicator)((Button)sender).Parent).IsBusy = false;
            }



        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// With a search term, it fetches the next page of search results and replaces the whole
        /// layout with a new list-mode container. Otherwise it asks `_client.GetProductsAsync` to
        /// reload or extend the current category. Those calls are not awaited here and take the
        /// list, layout grid and offset they render into. A null category key with no search term
        /// does nothing.
        /// </summary>
        private async void lbCatsTitle_ClickAsync()
        {

            if (_searchText != "")
            {
                List<ProductResource>
                    items = null;
                _client.SearchText = _searchText;
                // The layout is cleared after the await, so a failed request leaves the current
                // list on screen and is shown in a message.
                try
                {
                    items = await _client.MoreItems_GetFilterSearchProductsAsync(default(System.Threading.CancellationToken));
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                    return;
                }
                this._LayoutRoot.Children.Clear();
                WpfApplication1.MyDataTemplateSelector.isMyProducts = false;
                // The new container gets a parent category with an empty id, so Back from it loads
                // category "1".
                ucProductsContainer businessListItemLayoutControl = new ucProductsContainer(
           new KeyValuePair<string, string>("موارد بیشتر نتایج جستجو", "موارد بیشتر نتایج جستجو"), items, this._LayoutRoot, true, new CategoryResource { id = "" });
                // Setting `_LayoutRoot_main` makes the new container forward mouse-wheel scrolling
                // and open similar-product dialogs on this same grid.
                businessListItemLayoutControl._LayoutRoot_main = this._LayoutRoot;
                businessListItemLayoutControl.SetValue(Grid.RowProperty, 0);
                this._LayoutRoot.Children.Add(businessListItemLayoutControl);
            }
            else
            {
                var sorts_of_Cat = this._parentCat.sortsList;
                if (_category.Key != null)
                {
                    // A key found in the parent's sort list is a sort choice. In list mode, the
                    // current count and items are passed so the next page is appended after them,
                    // for example an offset of 14 when 14 items are shown. Category mode reloads
                    // from offset 0.
                    if (sorts_of_Cat.ContainsKey(_category.Key))
                    {
                        if (_isListLoad)
                        {

                            _client.GetProductsAsync(_parentCat.id, _category, this.lstBxMain, new StackPanel(), this._LayoutRoot, true, _products.Count, default(System.Threading.CancellationToken), null, _products);
                        }
                        else
                        {
                            _client.GetProductsAsync(_parentCat.id, _category, this.lstBxMain, new StackPanel(), this._LayoutRoot, true, 0);
                        }


                    }
                    else if (_category.Key != null)
                    {
                        {
                            // A key that is not a sort is handled with the "server_default" sort.
                            // List mode extends the parent category from the current count.
                            // Category mode treats the key itself as a category id and loads it
                            // from the start.
                            if (_isListLoad)
                            {
                                if (_parentCat != null)
                                {
                                    if (_parentCat.id != null)
                                    {
                                        KeyValuePair<string, string> theVal = new KeyValuePair<string, string>("server_default", "server_default");
                                        _client.GetProductsAsync(_parentCat.id, theVal, this.lstBxMain, new StackPanel(), this._LayoutRoot, true, _products.Count, default(System.Threading.CancellationToken), null, _products);
                                    }
                                }
                            }
                            else
                            {
                                {
                                    KeyValuePair<string, string> theVal = new KeyValuePair<string, string>("server_default", "server_default");
                                    _client.GetProductsAsync(_category.Key, theVal, this.lstBxMain, new StackPanel(), this._LayoutRoot, true, 0);
                                }

                            }

                        }

                    }
                }



            }

        }
        /// <summary>
        /// back navigation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Back reloads the parent category with a default key/value pair, so no sort is
            // applied. When the parent id is empty, as for search results, category "1" is loaded
            // instead.
            if (_parentCat.id.Length > 0)
            {
                _client.GetProductsAsync(_parentCat.id, default(KeyValuePair<string, string>), this.lstBxMain, new StackPanel(), this._LayoutRoot, true, 0);
            }
            else
            {
                _client.GetProductsAsync("1", default(KeyValuePair<string, string>), this.lstBxMain, new StackPanel(), this._LayoutRoot, true, 0);
            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void ListBoxItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // stop scroll to header by clicking on list container.
            e.Handled = true;
        }
        /// <summary>
        /// Hands wheel scrolling from the inner ListBox to the page's outer ScrollViewer. It marks
        /// the event handled and raises a copy on the grid's grandparent. The code expects that
        /// grandparent to be a ScrollViewer whose child is a StackPanel holding the grid.
        /// `_LayoutRoot_main` is preferred when set.
        /// </summary>
        private void lstBxMain_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this._LayoutRoot_main != null)
            {
                try
                {
                    // Marked handled before the casts, so the inner list never scrolls itself. A
                    // layout of a different shape throws a cast exception that the empty catch
                    // absorbs, and then nothing scrolls.
                    e.Handled = true;
                    var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    // The copy is raised as a MouseWheel, not a PreviewMouseWheel, so it goes
                    // through the ScrollViewer's normal wheel handling.
                    eventArg.RoutedEvent = MouseWheelEvent;
                    ((ScrollViewer)((StackPanel)this._LayoutRoot_main.Parent).Parent).RaiseEvent(eventArg);

                }
                catch (Exception ex)
                {

                }

            }
            else if (_LayoutRoot != null)
            {
                try
                {
                    e.Handled = true;
                    var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                    eventArg.RoutedEvent = MouseWheelEvent;
                    ((ScrollViewer)((StackPanel)_LayoutRoot.Parent).Parent).RaiseEvent(eventArg);

                }
                catch (Exception ex)
                {

                }
            }
        }

        private void lbCatsTitle_Click(object sender, RoutedEventArgs e)
        {
            // Not awaited. A failed search request is caught inside, but exceptions from the rest
            // of the method reach the async void method's synchronization context.
            lbCatsTitle_ClickAsync();
        }

        /// <summary>
        /// Both archive buttons share one action. Any difference between them comes from the server
        /// call, not from this code.
        /// </summary>
        private void btnNotArchive_Click(object sender, RoutedEventArgs e)
        {
            ArchiveAsync((Button)sender);
        }
        private void btnArchive_Click(object sender, RoutedEventArgs e)
        {
            ArchiveAsync((Button)sender);
        }
        /// <summary>
        /// The button's Tag holds the product id as a string. When `SetArchivedAsync` returns true,
        /// the list is rebound to a new list without items of that id, which makes the ListBox
        /// redraw. The wait cursor is restored in the finally block.
        /// </summary>
        private async void ArchiveAsync(Button sender)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            await this.Dispatcher.Invoke(async () =>
            {
                try
                {
                    string theproductId = sender.Tag.ToString();
                    // `SetArchivedAsync` is used here as a plain bool and is not awaited. A false
                    // result leaves the list unchanged without any message.
                    if (_client.SetArchivedAsync(theproductId, default(System.Threading.CancellationToken)))
                    {
                        if (this._products != null)
                        {
                            // This cast needs the current ItemsSource to be a
                            // `List<ProductResource>`. Another collection type throws, and the
                            // catch shows that as a message.
                            var curProducts = (List<ProductResource>)this.lstBxMain.ItemsSource;


                            List<ProductResource> remainingProducts = new List<ProductResource>();

                            foreach (var item in curProducts)
                            {
                                // Ids are compared as strings, so every entry with the same id is
                                // dropped, not only the first.
                                if (item.id != theproductId)
                                {
                                    remainingProducts.Add(item);
                                }

                            }

                            this.lstBxMain.ItemsSource = remainingProducts;
                        }
                    }
                }
                catch (Exception ex)
                {

                    System.Windows.MessageBox.Show(ex.Message);
                }
                finally
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                }

            });
        }
    }
}
