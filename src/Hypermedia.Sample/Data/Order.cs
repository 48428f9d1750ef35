/*
 * Order totals: status, rand, an integer sum_price, and float base, discount and final prices
 * alongside a second set with a d suffix.
 */
namespace Hypermedia.Sample.Data
{
    public class Order : Entity
    {
        public string status { get; set; }
        public string rand { get; set; }

        public int sum_price { get; set; }
        public float base_price { get; set; }
        public float discount_price { get; set; }
        public float final_price { get; set; }

        public float base_priced { get; set; }
        public float discount_priced { get; set; }
        public float final_priced { get; set; }

    }
}
