/*
 * Lets the user send a product as a gift to a mobile number. The click handler checks that a
 * number was typed and asks a yes/no question showing that number, then hands off to the async
 * sender. When the send succeeds, the product is removed from the shared clsHelper.boughtProducts
 * list, the static sendResult flag is set to true so callers can read the outcome after the window
 * has gone, and the window closes. The BusyIndicator that is the clicked button's parent is
 * cleared whether the send succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Xceed.Wpf.Toolkit;
using Hypermedia.Sample.Client;
using MessageBox = System.Windows.MessageBox;

namespace WpfApplication1
{
    /// <summary>
    /// Interaction logic for wGift.xaml
    /// </summary>
    public partial class wGift : Window
    {
        /// <summary>
        /// Static, so it stays readable after the window closes. It is set to true only on a
        /// successful send and is never reset here.
        /// </summary>
        public static bool sendResult = false;
        private Hypermedia.Sample.Resources.ProductResource _product;
        public wGift(Hypermedia.Sample.Resources.ProductResource product)
        {
            InitializeComponent();
            _product = product;
            lbProductName.Content = _product.name;
        }
        public void myButton_Click(object sender, RoutedEventArgs e)
        {
            // Only emptiness is checked, so any non-empty text, such as "abc", goes on to the
            // confirmation.
            if (txtMobile.Text.Length > 0)
            {
                // No is the default button, so pressing Enter declines. Answering No shows a
                // prompt to re-enter the number instead of sending.
                if (MessageBox.Show("آیا شماره " + txtMobile.Text + " مورد تایید می باشد؟", "توجه", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.Yes)
                {
                    sendProductAsync(sender);
                }
                else
                {
                    MessageBox.Show("لطفا شماره همراه گیرنده را وارد نموده و مجددا اقدام به ارسال هدیه نمایید");
                }
            }
            else
            {
                MessageBox.Show("لطفا شماره همراه گیرنده را به درستی وارد نموده و مجددا اقدام به ارسال هدیه نمایید");
            }
        }

        private async void sendProductAsync(object sender)
        {
            try
            {

                // The lambda runs on the UI thread, so it can read txtMobile and call Close.
                // Awaiting the task it returns carries exceptions from sendGift into the catch
                // below.
                await this.Dispatcher.Invoke<Task>(async () =>
                 {
                     Hypermedia.Sample.Data.User user = new Hypermedia.Sample.Data.User();
                     if (await user.sendGift(_product, txtMobile.Text))
                     {
                         if (clsHelper.boughtProducts != null && clsHelper.boughtProducts.Count > 0)
                         {
                             Hypermedia.Sample.Resources.ProductResource pr = null;
                             // The loop keeps the last match, so when ids are duplicated only one
                             // entry, the last, is removed per gift.
                             foreach (Hypermedia.Sample.Resources.ProductResource t in clsHelper.boughtProducts)
                             {
                                 if (t.id == _product.id)
                                 {
                                     pr = t;
                                 }
                             }
                             if (pr != null)
                             {
                                 clsHelper.boughtProducts.Remove(pr);
                             }
                         }
                        
                         MessageBox.Show("ارسال هدیه با موفقیت صورت پذیرفت");
                         sendResult = true;
                         Close();
                     }
                 });
            }
            catch (Exception ex)
            {
                ((BusyIndicator)((System.Windows.Controls.Button)sender).Parent).IsBusy = false;
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
            finally
            {
                ((BusyIndicator)((System.Windows.Controls.Button)sender).Parent).IsBusy = false;
            }
        }

        private void mediaElement1_MediaOpened(object sender, RoutedEventArgs e)
        {
        }

    }
}
