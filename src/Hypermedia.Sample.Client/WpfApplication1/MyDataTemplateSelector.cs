/*
 * Picks a WPF data template for each list item. Product resources get one of six templates, chosen
 * by three static flags and, outside the my-products view, by price. Any other item goes to the
 * base selector. The flags are read on every call, so a change affects only items templated after
 * it.
 */
using Hypermedia.Sample.Data;
using Hypermedia.Sample.Resources;
using System.Windows;
using System.Windows.Controls;

namespace WpfApplication1
{
    public class MyDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These flags are static, so every selector instance shares them; isArchive is read only
        /// when isMyProducts is true.
        /// </summary>
        public static bool isMyProducts, isCart, isArchive;
        public DataTemplate Free_Removable_Template { get; set; }
        public DataTemplate NotRemovable_NotFree_Template { get; set; }
        public DataTemplate NotFree_Removable_Template { get; set; }
        public DataTemplate NotRemovable_FreeTemplate { get; set; }

        public DataTemplate MyProductsTemplate_Archive { get; set; }
        public DataTemplate MyProductsTemplate_NotArchive { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ProductResource)
            {
                // This check comes first, so in the my-products view price and isCart are ignored.
                if (isMyProducts)
                {

                    if (isArchive)
                    {
                        return MyProductsTemplate_Archive;
                    }
                    return MyProductsTemplate_NotArchive;
                }

                // A price of zero or below counts as free, so the four price/cart cases cover every
                // value and one of them always returns.
                if (((ProductResource)item).price <= 0 && isCart)
                {
                    return Free_Removable_Template;
                }

                if (((ProductResource)item).price <= 0 && !isCart)
                {
                    return NotRemovable_FreeTemplate;
                }

                if (((ProductResource)item).price > 0 && !isCart)
                {
                    return NotRemovable_NotFree_Template;
                }

                if (((ProductResource)item).price > 0 && isCart)
                {
                    return NotFree_Removable_Template;
                }




            }
            // Reached only for items that are not a ProductResource.
            return base.SelectTemplate(item, container);
        }
    }
}
