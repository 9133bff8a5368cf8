using System.Collections.Generic;

namespace WxAliLib.YinShangPay
{
    /// <summary>
    /// 获取二维码请求
    /// </summary>
    public class RequestPayCode
    {
        /// <summary>
        /// This and the other request classes only carry fields. Every property starts as null
        /// until the caller sets it.
        /// </summary>
        public string billDate { get; set; } //账单日期
        public string billNo { get; set; }  //账单号
        public string billDesc { get; set; }    //账单描述
        public string instMid { get; set; } //机构商户号
        public string mid { get; set; } //商户号
        public string msgSrc { get; set; }  //消息来源
        public string msgType { get; set; } //消息类型
        public string requestTimestamp { get; set; }    //报文请求时间
        public string tid { get; set; } //终端号
        /// <summary>
        /// The amount is text here but an int in RequestScanPay. Keep each type as it is when
        /// filling or reading requests.
        /// </summary>
        public string totalAmount { get; set; } //支付总金额(分)
        public string walletOption { get; set; }    //钱包选项
        public string expireTime { get; set; }  //过期时间
        public string counterNo { get; set; }   //桌号、柜台号
        /// <summary>
        /// goods starts as an empty list rather than null, so items can be added straight away.
        /// </summary>
        public List<Goods> goods { get; set; } = new List<Goods>();  //商品信息
        /// <summary>
        /// sign stays null until the caller sets it.
        /// </summary>
        public string sign { get; set; }    //签名
    }

    /// <summary>
    /// 查询收款码支付状态 请求
    /// </summary>
    public class RequestQueryOrderNoState
    {
        public string billDate { get; set; } //账单日期
        public string billNo { get; set; }  //账单号
        public string instMid { get; set; } //机构商户号
        public string mid { get; set; } //商户号
        public string msgSrc { get; set; }  //消息来源
        public string msgType { get; set; } //消息类型
        public string requestTimestamp { get; set; }    //报文请求时间
        public string tid { get; set; } //终端号
        public string sign { get; set; }    //签名
    }

    /// <summary>
    /// B扫C产品,付款请求
    /// </summary>
    public class RequestScanPay
    {
        /// <summary>
        /// transactionAmount is an int, so it defaults to 0 rather than null when it is not set.
        /// </summary>
        public string merchantCode { get; set; }    //商户号
        public string terminalCode { get; set; }    //终端号
        public int transactionAmount { get; set; }  //交易金额(分)
        public string merchantOrderId { get; set; } //商户订单号
        public string payMode { get; set; } //支付场景
        public string payCode { get; set; } //付款码
        /// <summary>
        /// This starts as an empty list, like goods in RequestPayCode.
        /// </summary>
        public List<Goods_Scan> goods { get; set; } = new List<Goods_Scan>();   //商品信息
    }
}
