/*
 * Shows an order's prices in two currencies. The constructor fills six text blocks with the final,
 * base and discount prices, first in toman and then in dollars, each behind a Persian label.
 */
using System.Windows;
using System.Windows.Controls;
using Hypermedia.Sample.Resources;

namespace Hypermedia.Sample.Client
{
    /// <summary>
    /// Interaction logic for ucShowPrice.xaml
    /// </summary>
    public partial class ucShowPrice : UserControl
    {
        OrderResource theOrder;
        public ucShowPrice(OrderResource order)
        {
            InitializeComponent();
            // With a null order the text blocks keep their XAML values and theOrder stays null.
            if (order != null)
            {
                theOrder = order;
                tbfinal_price.Text = "قیمت نهایی: " + theOrder.final_price + "تومان";
                tbbase_price.Text = "قیمت پایه: " + theOrder.base_price + "تومان";
                tbdiscount_price.Text = "تخفیف: " + theOrder.discount_price + "تومان";

                tbfinal_priced.Text = "قیمت نهایی: " + theOrder.final_priced + "دلار";
                tbbase_priced.Text = "قیمت پایه: " + theOrder.base_priced + "دلار";
                tbdiscount_priced.Text = "تخفیف: " + theOrder.discount_priced + "دلار";
            }
        }
    }
}
