/*
 * Shows one product's details as a user control placed inside a host Grid. The constructor fills
 * labels, prices, file lists, rating and comment previews from a ProductResource. It then decides
 * which purchase, trial, gift and comment areas are visible by matching the product id against
 * clsHelper's static bought-product list and in-progress order. ShowHandlerDialog hides the other
 * children of the host grid so this control appears alone, and HideHandlerDialog restores them;
 * isSimilar chooses which grid is the host. Button handlers start file downloads through clsHelper
 * with a shared cancellation token source, add the product to the in-progress order on the server,
 * and open comment, gift and share views.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfApplication1;
using Hypermedia;
using Hypermedia.Sample;
using Hypermedia.Sample.Data;
using Hypermedia.Sample.Resources;
using Hypermedia.Sample.Client;
using Xceed.Wpf.Toolkit;
using Microsoft.Win32;

namespace Hypermedia.Sample.Client
{
    public partial class ucProduct : UserControl
    {

        /// <summary>
        /// Product whose data fills the control; every handler below reads it.
        /// </summary>
        private ProductResource _product;
        /// <summary>
        /// Host grid in the normal case. Its parent is expected to be a StackPanel inside a
        /// ScrollViewer, and both the constructor and the mouse-wheel handler walk that chain.
        /// </summary>
        private Grid _layoutRoot;
        /// <summary>
        /// Host grid used instead of _layoutRoot when isSimilar is true.
        /// </summary>
        private Grid LayoutRoot_ancestor;
        /// <summary>
        /// Element that HideHandlerDialog re-enables on close; it is set only through SetParent and
        /// skipped while null.
        /// </summary>
        private UIElement _parent;

        /// <summary>
        /// Source of the token handed to the latest download. Each download start replaces it, so
        /// btnCancel_Click can stop only the most recent one.
        /// </summary>
        public CancellationTokenSource _cancelTaskTokenSource;
        public ucProduct(ProductResource product, Grid layoutRoot, Grid layoutRoot_ancestor)
        {
            LayoutRoot_ancestor = layoutRoot_ancestor;
            // Scrolls the outer ScrollViewer to the top so the page opens at its start. Any
            // failure while walking the parent chain is ignored.
            try
            {
                (((layoutRoot.Parent as StackPanel)?.Parent as ScrollViewer))?.ScrollToHome();
            }
            catch (Exception ex)
            {
            }

            // InitializeComponent must run before any named element below is touched, or those
            // fields are still null.
            InitializeComponent();
            this.FontFamily = new System.Windows.Media.FontFamily("B Nazanin");
            _layoutRoot = layoutRoot;
            _product = product;

            // The rank is rounded to a whole star count, e.g. 3.6 gives 4. Math.Round uses
            // banker's rounding by default, so 2.5 gives 2.
            ucRating ucStar = new ucRating((int)Math.Round(_product.rank), this, true, _product);
            stkRating.Children.Add(ucStar);

            if (_product.scores.Count > 0)
            {
                // The preview is built with 4, the same number that decides below whether the
                // show-all button appears.
                ucShowComments ucShowComment = new ucShowComments(_product, this, 4);

                stkShowComments.Children.Add(ucShowComment);
            }

            // With no votes the label is cleared; otherwise it ends with the rounded rank and the
            // vote count.
            if (_product.scores_count > 0)
            {
                lblAllScores.Content = ("(از " + _product.scores_count + " نظر)");

                lblAllScores.Content = ( "میانگین امتیاز این محصول " + (int)Math.Round(_product.rank) + " (از " + _product.scores_count + " رای)");
            }
            else
            {
                lblAllScores.Content = "";
            }

            // For example, 5 scores show the button with the count 5, while 4 or fewer collapse
            // it.
            if (_product.scores.Count > 4)
            {
                btnShowComments.Visibility = System.Windows.Visibility.Visible;
                btnShowComments.Content = ( "مشاهده همه " + _product.scores.Count  + " نظر");
            }
            else
            {
                btnShowComments.Visibility = System.Windows.Visibility.Collapsed;
            }

            List<FileResource> VisList = new List<FileResource>();

            // Visible files are kept unless the file is an mp4 while User.oflineMyProducts is
            // non-null. When that static is null, every visible file is kept. Both list boxes
            // share the one filtered list.
            foreach (FileResource f in _product.getVisibleFiles())
            {

                if (f.extension != "mp4" || Hypermedia.Sample.Data.User.oflineMyProducts == null)
                {
                    VisList.Add(f);
                }
            }


            lstBxMain.ItemsSource = VisList;
            lstBxTrial.ItemsSource = VisList;

            imgBtnBack.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/return2.png"));

            imgGift.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Present-icon.png"));

            imgShare.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/share.png"));
            
            // Placeholder image; it is replaced only when thumbnail_url is non-null and non-empty.
            imgThumbnail.Source = new BitmapImage(new Uri("pics\\Book.png", UriKind.Relative));

            if (_product.thumbnail_url != null)
            {
                if (_product.thumbnail_url.Length > 0)
                {
                    imgThumbnail.Source = new BitmapImage(new Uri(_product.thumbnail_url));
                }
            }

            // Defaults: both file lists shown, gift and comment entry hidden, add-to-cart shown.
            // The two checks below adjust these.
            lstBxMain.Visibility = System.Windows.Visibility.Visible;
            lstBxTrial.Visibility = System.Windows.Visibility.Visible;
            wpGift.Visibility =System.Windows.Visibility.Collapsed;

            grAddComment.Visibility = System.Windows.Visibility.Collapsed;
            btnAddtoCart.Visibility = System.Windows.Visibility.Visible;
            
            // Linear scan by id. A bought product hides the trial list and the cart button and
            // shows gift and comment entry.
            if (clsHelper.boughtProducts != null)
            {
                bool allreadybough = false;
                foreach (var item in clsHelper.boughtProducts)
                {
                    if (item.id == _product.id)
                    {
                        allreadybough = true;
                    }
                }
                if (allreadybough == true)
                {

                    lstBxTrial.Visibility = System.Windows.Visibility.Collapsed;
                    btnAddtoCart.Visibility = System.Windows.Visibility.Collapsed;
                    wpGift.Visibility = System.Windows.Visibility.Visible;
                    grAddComment.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    lstBxTrial.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                lstBxTrial.Visibility = System.Windows.Visibility.Visible;
            }
            // A product already in the in-progress order hides the cart button. Because this runs
            // after the bought check, a product found in both lists ends with the trial list
            // visible.
            if (clsHelper.inprogressOrder != null)
            {
                if (clsHelper.inprogressOrder.products != null)
                {
                    bool alreadyInCart = false;
                    foreach (var item2 in clsHelper.inprogressOrder.products)
                    {
                        if (item2.id == _product.id)
                        {
                            alreadyInCart = true;
                        }
                    }
                    if (alreadyInCart == true)
                    {
                        lstBxTrial.Visibility = System.Windows.Visibility.Visible;
                        btnAddtoCart.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            // A non-empty name is shown with a leading space; null or empty gives an empty text.
            if (_product.name != null)
            {
                if (_product.name.Length > 0)
                    lbBookName.Text = " " + _product.name;
                else
                    lbBookName.Text = "";
            }
            else
                lbBookName.Text = "";

            if (_product.file_type != null)
            {
                if (_product.file_type.Length > 0)
                    lbFileType.Text = " " + _product.file_type;
                else
                    lbFileType.Text = "";
            }
            else
                lbFileType.Text = "";

            // Authors are joined one per line, each with a leading space, e.g. A and B give " A\n
            // B". An empty author list leaves the text empty, which hides grAuthor below.
            lbAuthor.Visibility = System.Windows.Visibility.Collapsed;
            if (_product.authors != null)
            {
                lbAuthor.Text = "";
                bool hasMany = false;
                foreach (UserResource user in _product.authors)
                {
                    if (hasMany)
                        lbAuthor.Text += "\n";
                    lbAuthor.Text += " " + user.name;
                    lbAuthor.Visibility = System.Windows.Visibility.Visible;
                    hasMany = true;
                }
            }
            
            if (lbAuthor.Text.Length > 0)
                grAuthor.Visibility = System.Windows.Visibility.Visible;
            else
                grAuthor.Visibility = System.Windows.Visibility.Collapsed;

            // Translators are built the same way as authors and control grTranslator.
            lbTranslator.Visibility = System.Windows.Visibility.Collapsed;
            if (_product.translators != null)
            {
                lbTranslator.Text = "";
                bool hasMany2 = false;
                foreach (UserResource user in _product.translators)
                {
                    if (hasMany2)
                        lbTranslator.Text += "\n";
                    lbTranslator.Text += " " + user.name;

                    lbTranslator.Visibility = System.Windows.Visibility.Visible;
                    hasMany2 = true;
                }
            }
            
            if (lbTranslator.Text.Length > 0)
                grTranslator.Visibility = System.Windows.Visibility.Visible;
            else
                grTranslator.Visibility = System.Windows.Visibility.Collapsed;
                                 
            // The publisher name is shown only when the publisher and its name are present and the
            // name is non-empty; otherwise the text is cleared and grPublisher is collapsed.
            lbPublisher.Visibility = System.Windows.Visibility.Collapsed;

            if (_product.publisher != null)
            {
                if (_product.publisher.name != null)
                {
                    lbPublisher.Text = "";
                    if (_product.publisher.name.Length > 0)
                    {
                        lbPublisher.Text += " " + _product.publisher.name;
                        lbPublisher.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                        lbPublisher.Text = "";
                }
                else
                    lbPublisher.Text = "";
            }
            else
                lbPublisher.Text = "";

            if (lbPublisher.Text.Length > 0)
                grPublisher.Visibility = System.Windows.Visibility.Visible;
            else
                grPublisher.Visibility = System.Windows.Visibility.Collapsed;

            
            // Body and detail are assigned only when non-null; otherwise the text from the markup
            // stays.
            if (_product.body != null)
                lbDescription.Text = _product.body;

            if (_product.detail != null)
                lbDetails.Text = _product.detail;

            // A positive price is shown with its currency suffix. Zero or a negative price shows
            // the free label.
            if(_product.price > 0)
                lbPrice.Content = (" " + _product.price.ToString() + " تومان");
            else
                lbPrice.Content = ("رایگان");
            
            // Old prices are shown only when positive and are blank otherwise, in both currencies.
            if (_product.old_price > 0)
                lbold_Price.Text =( _product.old_price.ToString() + " تومان");

            else
                lbold_Price.Text = ("");

            if (_product.priced > 0)
                lbPriced.Content = (_product.priced.ToString() + " دلار");
            else
                lbPriced.Content = ("رایگان");

            if (_product.old_priced > 0)
                lbold_Priced.Text =( " " + _product.old_priced.ToString() + " دلار");

            else
                lbold_Priced.Text = ("");


            // This client gets an empty second argument, while the cart code passes
            // User.ReadRegistery(). The similar-products call fills lstBxMain1 and grdSimilars and
            // is not awaited. Its default CancellationToken can never be cancelled.
            HypermediaSampleClient client = new HypermediaSampleClient(Base.Baseurl, "");
            client.GetSimilarProductsAsync(_product, lstBxMain1, null, grdSimilars, false, LayoutRoot_ancestor, new System.Threading.CancellationToken(), null);

        }

        /// <summary>
        /// Stores the element that HideHandlerDialog re-enables.
        /// </summary>
        public void SetParent(UIElement parent)
        {
            this._parent = parent;
        }

        /// <summary>
        /// Closes this view and restores the host grid's other children, resetting the list view of
        /// any ucProductsContainer among them.
        /// </summary>
        public void HideHandlerDialog()
        {
            Visibility = System.Windows.Visibility.Collapsed;
            if (_parent != null)
            {
                _parent.IsEnabled = true;
            }

            // Other ucProduct children of the ancestor grid are collected first and removed after
            // the loop, so the Children collection is not changed while it is being enumerated.
            // The inner layout root is then emptied.
            if (isSimilar)
            {
                List<ucProduct> ToFree = new List<ucProduct>();
                foreach (var v in LayoutRoot_ancestor.Children)
                {
                    if (!v.Equals(this))
                    {
                        ((UIElement)v).Visibility = System.Windows.Visibility.Visible;
                        if (v is ucProductsContainer)
                            (v as ucProductsContainer).setListboxViewType();
                        if (v is ucProduct)
                            ToFree.Add(v as ucProduct);
                    }
                }
                foreach (ucProduct p in ToFree)
                    LayoutRoot_ancestor.Children.Remove(p);
                _layoutRoot.Children.Clear();
            }
            else
            {
                // In the normal case, the siblings are shown again and only this control is
                // removed from _layoutRoot.
                foreach (var v in _layoutRoot.Children)
                {
                    if (!v.Equals(this))
                    {
                        ((UIElement)v).Visibility = System.Windows.Visibility.Visible;
                        if (v is ucProductsContainer)
                            (v as ucProductsContainer).setListboxViewType();
                    }
                }
            _layoutRoot.Children.Remove(this);

            }
        }

        /// <summary>
        /// Collapses every other child of the host grid chosen by isSimilar and then shows this
        /// control; HideHandlerDialog undoes it.
        /// </summary>
        public void ShowHandlerDialog()
        {
            if (isSimilar)
            {
                foreach (var v in LayoutRoot_ancestor.Children)
                {
                    if (!v.Equals(this))
                        ((UIElement)v).Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                foreach (var v in _layoutRoot.Children)
                {
                    if (!v.Equals(this))
                        ((UIElement)v).Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            Visibility = System.Windows.Visibility.Visible;
        }


        /// <summary>
        /// Chooses the host grid for ShowHandlerDialog and HideHandlerDialog; the caller sets it.
        /// </summary>
        public bool isSimilar;
        /// <summary>
        /// Opens a trial of one file. It is refused when the product id is already in
        /// clsHelper.viewedProducts, so a product's trial opens only once while it is in that list.
        /// </summary>
        private void btnReadTrialversion_Click(object sender, RoutedEventArgs e)
        {
            FileResource selectedFileRes = null;

            if (clsHelper.viewedProducts != null)
            {
                bool allreadyReaded = false;
                foreach (var item3 in clsHelper.viewedProducts)
                {
                    if (item3.id == _product.id)
                    {
                        allreadyReaded = true;
                    }
                }
                if (allreadyReaded == true)
                {
                    System.Windows.MessageBox.Show("شما این فایل را قبلا بررس کرده اید. امکان بررسی هر فایل فقط یکبار وجود دارد");
                    return;
                }
            }

            // The file id comes from the clicked button's Tag. If reading the Tag throws, the
            // first visible file's id is used instead.
            if (_product.getVisibleFiles().Count>0)
            {
                if (_product.getVisibleFiles()[0]!=null)
                {
                    string clickedTag = "";
                    try
                    {
                        clickedTag = (sender as Button).Tag.ToString();
                    }
                    catch (Exception ex1)
                    {
                        if (_product.getVisibleFiles()[0] != null)
                        {
                            clickedTag = _product.getVisibleFiles()[0].id;
                        }
                        else
                        {
                            return;
                        }
                    }
                    // The button's parent is expected to be a BusyIndicator, which stays busy
                    // while the download runs.
                    BusyIndicator clickedIndicator = ((sender as Button).Parent as BusyIndicator);
                    clickedIndicator.IsBusy = true;

                    // Invoke from the UI thread runs the action at once. The lookup searches all
                    // of _product.files, not only the visible ones, and the last file with a
                    // matching id wins.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        foreach (var f in _product.files)
                        {
                            if (f.id == clickedTag)
                            {
                                selectedFileRes = f;
                            }
                        }

                      
                        if (selectedFileRes != null)
                        {
                            _cancelTaskTokenSource = new CancellationTokenSource();
                            clsHelper helper = new clsHelper();
                            // The true argument marks a trial read; btnDownload_Click passes
                            // false.
                            helper.GetWpfFileAsynch(selectedFileRes, clickedIndicator, true, _product, pbDownload, Window.GetWindow(this), _cancelTaskTokenSource.Token);
                        }

                    }));
                }
            }
            else
            {
                System.Windows.MessageBox.Show("فایلی یافت نشد");
            }

            

        }

        /// <summary>
        /// Downloads the file named by the button's Tag. Unlike the trial handler it has no viewed
        /// check and no fallback when the Tag is missing.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            FileResource selectedFileRes = null;
            string clickedTag = (sender as Button).Tag.ToString();
            BusyIndicator clickedIndicator = ((sender as Button).Parent as BusyIndicator);
            clickedIndicator.IsBusy = true;

            this.Dispatcher.Invoke(new Action(() =>
            {
                foreach (var f in _product.files)
                {
                    if (f.id == clickedTag)
                    {
                        selectedFileRes = f;
                    }
                }


                if (selectedFileRes != null)
                {
                    clsHelper helper = new clsHelper();
                    _cancelTaskTokenSource = new CancellationTokenSource();

                    helper.GetWpfFileAsynch(selectedFileRes, clickedIndicator, false, _product, pbDownload, Window.GetWindow(this), _cancelTaskTokenSource.Token);
                }

            }));
        }

        /// <summary>
        /// Cancels only the latest download's token; it does nothing before any download has
        /// started.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (_cancelTaskTokenSource != null)
            {
                _cancelTaskTokenSource.Cancel();
            }
        }

        private void lstMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Adds this product to the in-progress order. Login is checked before the order change and
        /// again in finally, which also clears the busy indicator on every path.
        /// </summary>
        private async void btnAddtoCart_ClickAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                (((sender as Button).Parent as BusyIndicator)).IsBusy = (true);
                HypermediaSampleClient client = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                HypermediaSampleClient client2 = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                HypermediaSampleClient client3 = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                await client.checkLogin(false);

                // With no order, or an order that has no server id yet, a new order is created
                // holding only this product and owned by the current user. This path shows no
                // message.
                if (clsHelper.inprogressOrder == null)
                {
                    clsHelper.inprogressOrder = new OrderResource();
                    clsHelper.inprogressOrder.products = new List<ProductResource>();
                    clsHelper.inprogressOrder.products.Add(_product);
                    clsHelper.inprogressOrder.User = clsHelper.currentUser;
                    clsHelper.inprogressOrder.OwnerUserId = clsHelper.currentUser.id;
                    await client2.CreateAsync(clsHelper.inprogressOrder);
                }
                else if (clsHelper.inprogressOrder.id == null)
                {
                    clsHelper.inprogressOrder = new OrderResource();
                    clsHelper.inprogressOrder.products = new List<ProductResource>();
                    clsHelper.inprogressOrder.products.Add(_product);
                    clsHelper.inprogressOrder.User = clsHelper.currentUser;
                    clsHelper.inprogressOrder.OwnerUserId = clsHelper.currentUser.id;
                    await client2.CreateAsync(clsHelper.inprogressOrder);
                }
                else
                {
                    // An existing order is fetched again by id so the product is added to the
                    // server's copy before UpdateAsync sends it back. If the fetch returns null,
                    // clsHelper.inprogressOrder stays null and the next click takes the create
                    // path.
                    string currentIdOrder = clsHelper.inprogressOrder.id;
                    clsHelper.inprogressOrder = await client3.GetOrderByIdAsync(currentIdOrder);

                    if (clsHelper.inprogressOrder != null)
                    {
                        clsHelper.inprogressOrder.products.Add(_product);
                        HypermediaSampleClient client4 = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());

                        var p = await client4.UpdateAsync(clsHelper.inprogressOrder);
                        if (p.IsSuccessStatusCode)
                        {
                            if (clsHelper.inprogressOrder != null)
                            {
                                (((sender as Button).Parent) as BusyIndicator).IsBusy = false;
                                System.Windows.Forms.MessageBox.Show("سفارش به سبد خرید افزوده گردید");
                            }
                            else
                            {
                                (((sender as Button).Parent) as BusyIndicator).IsBusy = false;
                                System.Windows.Forms.MessageBox.Show("سفارش مورد نظر یافت نشد");
                            }
                        }
                        else
                        {
                            (((sender as Button).Parent) as BusyIndicator).IsBusy = false;
                            System.Windows.Forms.MessageBox.Show(p.ReasonPhrase);
                        }
                    }
                }
               
            }
          
            catch (Exception ax)
            {
                (((sender as Button).Parent) as BusyIndicator).IsBusy = false;
                System.Windows.Forms.MessageBox.Show(ax.Message);
            }
            finally
            {
                HypermediaSampleClient clientlog = new HypermediaSampleClient(Base.Baseurl, User.ReadRegistery());
                await clientlog.checkLogin(false);
                (((sender as Button).Parent) as BusyIndicator).IsBusy = false;
            }
        }

        /// <summary>
        /// Opens a modal window with every score; the preview control here is built with 0 instead
        /// of 4.
        /// </summary>
        private void btnShowComments_Click(object sender, RoutedEventArgs e)
        {
            var owner = Window.GetWindow(this);
            var commentsWindow = new wComments(_product.scores);

            var ucshow = new ucShowComments(_product, this,0);

            commentsWindow.Content = ucshow;

            commentsWindow.ShowDialog();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            HideHandlerDialog();
        }

        private void btnGift_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the gift window closes, so sendResult is read only after
            // that.
            var giftwindow = new wGift(this._product);
            giftwindow.ShowDialog();
            // sendResult is a static member read after the modal dialog closes. When it is true,
            // the product view closes as well.
            if (wGift.sendResult == true)
            {
                HideHandlerDialog();
            }
        }

        /// <summary>
        /// A non-null value means the share panel is open, so a second click removes it instead of
        /// adding another.
        /// </summary>
        ucShare shareControl;
        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            if (shareControl != null)
            {
                wpShare.Children.Remove(shareControl);
                shareControl = null;
                return;

            }
            // This default link is used when the product url is null or empty.
            string productUrl = "https://shop.example";
            if (_product.url != null)
            {
                if (_product.url.Length > 0)
                {
                    productUrl = _product.url;
                }
            }

            // Telegram receives the link in its url parameter and a separate text. WhatsApp
            // receives one text with the link on a new line after the message.
            string telegramShareAddress = "https://telegram.me/share/url?url=" + productUrl + "&text=سلام و عرض ادب من از دیدن این محصول در ویراکتاب لذت بردم، پیشنهاد می کنم این محصول را در فروشگاه ویراکتاب مشاهده فرمایید. پس روی لینک بالا کلیک کنید.";
            string whatsAppShareAddress = "https://wa.me?text=سلام و عرض ادب من از دیدن این محصول در ویراکتاب لذت بردم، پیشنهاد می کنم این محصول را در فروشگاه ویراکتاب مشاهده فرمایید. پس روی لینک زیر کلیک کنید. " + Environment.NewLine + productUrl;

            shareControl = new ucShare(telegramShareAddress, whatsAppShareAddress);
            wpShare.Children.Add(shareControl);
        }

        private void btnSeeAllComments_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Stops the list box from using the wheel and raises a copy of the event on the outer
        /// ScrollViewer, keeping the same Delta, so the whole page scrolls instead. Failures
        /// walking the parent chain are ignored.
        /// </summary>
        private void lstBxMain_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_layoutRoot != null)
                {
                    try
                    {
                        e.Handled = true;
                        var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                        e2.RoutedEvent = MouseWheelEvent;
                        (((_layoutRoot.Parent as StackPanel).Parent as ScrollViewer)).RaiseEvent(e2);
                    }
                    catch (Exception ex)
                    {
                    }
                }
        }
    }
}
