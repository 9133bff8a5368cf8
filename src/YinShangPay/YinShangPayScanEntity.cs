using ACS_Parking.Commons;
using System;
using System.Web;
using Util;

namespace WxAliLib.YinShangPay
{
    /// <summary>
    /// 支付响应 
    /// </summary>
    public class ResponsePayCode
    {
        public string errCode { get; set; } //错误码
        public string errMsg { get; set; }  //错误详细信息
        public string msgId { get; set; }   //报文标识号
        public string msgType { get; set; } //报文类型
        public string msgSrc { get; set; }  //报文发起方标识
        /// <summary>
        /// This is typed as DateTime here, so the response text must parse as a date. The query
        /// response below keeps responseTimestamp as a string, with different casing.
        /// </summary>
        public DateTime responseTimeStamp { get; set; } //应答报文创建时间
        public string srcReserve { get; set; }  //报文发起方保留字段
        public string mid { get; set; } //CMCNN
        public string tid { get; set; } //CMTCN 
        public string instMid { get; set; } //机构商户号
        public string billNo { get; set; }  //账单号
        public string billDate { get; set; }    //交易日期
        public string billQRCode { get; set; }  //账单二维码
        public string systemId { get; set; }    //系统号
        public string sign { get; set; }    //签名域
    }

    /// <summary>
    /// 查询收款码支付状态 响应
    /// </summary>
    public class ResponseQueryOrderNoState
    {
        /// <summary>
        /// Public fields start as empty strings, so values absent from the response read as ""
        /// rather than null.
        /// </summary>
        public string errCode = string.Empty; //错误码
        public string errMsg = string.Empty; //错误详细信息
        public string msgId = string.Empty; //报文标识号
        public string msgType = string.Empty; //报文类型
        public string msgSrc = string.Empty; //报文发起方标识
        public string srcReserve = string.Empty; //报文发起方保留字段
        public string responseTimestamp = string.Empty; //应答报文创建时间
        public string mid = string.Empty; //CMCNN
        public string tid = string.Empty; //CMTCN
        public string instMid = string.Empty; //机构商户号
        public string billNo = string.Empty; //账单号
        public string billDate = string.Empty; //交易日期
        public string createTime = string.Empty; //交易日期
        public string billStatus = string.Empty; //账单状态
        public string billDesc = string.Empty; //账单描述
        /// <summary>
        /// Amounts here are strings, so callers must parse them before doing arithmetic.
        /// </summary>
        public string totalAmount = string.Empty; //账单金额
        public string billQRCode = string.Empty; //账单二维码
        public string memberId = string.Empty; //用户号
        public string counterNo = string.Empty; //收银员号
        public string merName = string.Empty; //商户名称
        public string memo = string.Empty; //备注
        /// <summary>
        /// This is created up front so its fields can be read without a null check when the
        /// response omits the object.
        /// </summary>
        public BillPayment billPayment = new BillPayment(); //账单支付信息
        public string sign = string.Empty; //签名域
    }

    public class BillPayment
    {
        public string merOrderId = string.Empty; //商户订单号
        public string paySeqId = string.Empty; //收单机构的外部流水号
        public string totalAmount = string.Empty; //订单金额
        public string invoiceAmount = string.Empty; //可开发票金额
        public string discountAmount = string.Empty; //不可开发票金额
        public string receiptAmount = string.Empty; //商家实收金额
        public string buyerPayAmount = string.Empty; //买家实付金额
        public string couponAmount = string.Empty; //代金券金额
        public string buyerId = string.Empty; //买家ID
        public string buyerUsername = string.Empty; //买家支付宝账号
        public string payDetail = string.Empty; //支付详情
        public string payTime = string.Empty; //买家付款时间
        public string settleDate = string.Empty; //清算日期
        public string status = string.Empty; //交易状态
        public string targetOrderId = string.Empty; //支付方订单编号
        public string targetSys = string.Empty;  //支付系统类型
    }

}
