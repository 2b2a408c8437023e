/*
 * Plain public-field record describing one paid purchase: ticket, provider, product, shop,
 * discount and quantity.
 */
namespace App
{
    /// <summary>課金情報</summary>
    public class PaidTicketInfo
    {
        public string payment_ticket_id;
        public int    provider_id;
        public string product_id;
        public int    shop_type;
        public int    shop_id;
        public int    discount;
        public int    buy_num;
    }
}
