/*
 * Two shapes of goods line for the payment requests: Goods keeps every value as a string behind a
 * property, and Goods_Scan uses public fields with integer quantity, price and discount.
 */
namespace WxAliLib.YinShangPay
{
    /// <summary>
    /// 请求二维码获取接口详情类
    /// </summary>
    public class Goods
    {
        //商品编号
        private string _goodsId;
        /// <summary>
        /// getPostPayCodeJson fills these from PublicParamer and adds one instance to the request's
        /// goods list. That list is serialized both into the posted JSON and into the signed text.
        /// </summary>
        public string goodsId
        {
            get { return this._goodsId; }
            set { this._goodsId = value; }
        }

        //商品名称
        private string _goodsName;
        public string goodsName
        {
            get { return this._goodsName; }
            set { this._goodsName = value; }
        }


        //商品数目
        private string _quantity;
        public string quantity
        {
            get { return this._quantity; }
            set { this._quantity = value; }
        }

        //商品单价
        private string _price;
        public string price
        {
            get { return this._price; }
            set { this._price = value; }
        }


        //商品类别
        private string _goodsCategory;
        public string goodsCategory
        {
            get { return this._goodsCategory; }
            set { this._goodsCategory = value; }
        }

        //商品描述
        private string _body;
        public string body
        {
            get { return this._body; }
            set { this._body = value; }
        }
    }

    /// <summary>
    /// 银商施封描述类
    /// </summary>
    public class Goods_Scan
    {
        /// <summary>
        /// Fields start as empty strings or 0 rather than null.
        /// </summary>
        public string goodsId = "";//商品编号
        public string goodsName = "";//商品名称
        public int quantity = 0;//商品数目
        public int price = 0;//商品单价
        public string goodsCategory = "";//商品类别
        public string body = "";//商品描述
        public int discount = 0;//优惠金额
    }
}
