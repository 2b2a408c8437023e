/*
 * Extends the shared product detail response with shop, image, purchase-date, group,
 * purchase-count and description fields. The nested eIdType enum sets GEM to 1 and OTHER to 2.
 */
using Zenlavan;

namespace App
{
    [System.Serializable]
    public class AppProductDetail : Zenlavan.WebAPI.Response.ProductDetail
    {
        public int shopType;
        public int shopId;
        public string imageName;
        public int createBuyDate;

        // 商品のグループID(GroupDefineのもの)
        public int groupId;

        // 購入数
        public int buyCount;

        // 説明文
        public string description;

        //--------------------------------

        //=========================================================================
        // 内部で使う様定義
        //=========================================================================
        public enum eIdType
        {
            /// <summary>
            /// OTHER is not given a value, so it follows GEM and becomes 2.
            /// </summary>
            GEM = 1,
            OTHER,
        }
    }
}
