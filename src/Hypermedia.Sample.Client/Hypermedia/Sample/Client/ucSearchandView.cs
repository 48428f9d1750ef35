/*
 * Lets the user enter a search term and start a search with the Enter key or the search image, and
 * both paths run doSearch. An empty term only shows a message box. Otherwise the term is kept in
 * clsHelper.back_searchText, clsHelper.back_productId is cleared, and a new
 * HypermediaSampleClient, built from Base.Baseurl and the user from User.ReadRegistery, runs
 * Search against the layout grid given to the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Hypermedia.Sample.Resources;
using Hypermedia.Sample.Client.Properties;
using Hypermedia.Sample.Data;
using Xceed.Wpf.Toolkit;
using Hypermedia.Sample.Client;
using WpfApplication1;
using System.Windows.Media.Imaging;

namespace Hypermedia.Sample.Client
{
    /// <summary>
    /// search control
    /// </summary>
    public partial class ucSearchandView : UserControl
    {
        ListBox _listView1 = null;
        ListBox _lvTrans = null, _lvAuthor = null;
        Grid _layoutRoot = null;
        WrapPanel _wpProduct = null;
        public ucSearchandView(ListBox lview1, Grid layoutRoot, WrapPanel wpProduct)
        {
            _wpProduct = wpProduct;
            _listView1 = lview1;
            _layoutRoot = layoutRoot;
            
            InitializeComponent();

            this.imgBrushSearch.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/search-icon.png"));
        }
        /// <summary>
        /// search using Enter key in keyboard
        /// </summary>
        private async void Filter_KeyDownAsync(object sender, KeyEventArgs e)
        {
            // Only Return starts a search; any other key is left to normal text entry in the
            // Filter box.
            if (e.Key == Key.Return)
            {
                doSearch();
            }
        }
        private void imgSearch_Click(object sender, RoutedEventArgs e)
        {
            doSearch();
        }
        private async void doSearch()
        {
            // An empty Filter text never reaches the client; the user only gets the prompt
            // message.
            if (this.Filter.Text.Length == 0)
            {
                System.Windows.MessageBox.Show("لطفا کلمه جستجو را وارد نمایید");
            }
            else
            {
                // The shared search state in clsHelper is updated before the client is asked to
                // search.
                clsHelper.back_searchText = this.Filter.Text;
                clsHelper.back_productId = "";
                HypermediaSampleClient client = new HypermediaSampleClient(Base.Baseurl, Sample.Data.User.ReadRegistery());
                client.Search(this.Filter.Text, this._layoutRoot);
            }
        }
    }
}
