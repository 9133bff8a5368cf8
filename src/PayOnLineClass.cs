/*
 * Defines the base for every payment channel client: shared order fields, abstract operations each
 * channel implements, and helpers built on them. QueryPush and RefundPush pass straight to Query
 * and Refund unless a subclass overrides them. BuildBody calls the subclass's GetStoreName to form
 * an order description.
 */
using System;

namespace WxAliLib
{
    /// <summary>
    /// 在线支付基类
    /// </summary>
    public abstract class PayOnLineClass
    {
        #region 属性定义
        public string OperatorId;
        public string PayMoney;
        public string Serial;
        public string Carcode;
        public string MobilePayCode;
        public string TradeNo;
        public string InTime;
        #endregion
        /// <summary>
        /// 扫码枪生成二维码
        /// </summary>
        /// <returns></returns>
        public abstract PayQRCodeRet PreCreate();
        /// <summary>
        /// 扫码支付
        /// </summary>
        /// <returns></returns>
        public abstract PayOnLineRet Pay();
        /// <summary>
        /// 支付查询
        /// </summary>
        /// <param name="TradeNo"></param>
        /// <returns></returns>
        public abstract QueryRet Query(string TradeNo);
        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="TradeNo"></param>
        /// <returns></returns>
        public abstract PayOnLineRet Refund(string TradeNo, string refund_amount, string refund_reason);
        /// <summary>
        /// 撤销
        /// </summary>
        /// <param name="TradeNo"></param>
        /// <returns></returns>
        public abstract PayOnLineRet Cancel(string TradeNo);

        /// <summary>
        /// 获取收费处名称
        /// </summary>
        /// <returns></returns>
        public abstract string GetStoreName();

        public PayOnLineClass()
        { 
        
        }
        /// <summary>
        /// 初始化基本参数
        /// </summary>
        public PayOnLineClass(string OperatorId, string PayMoney, string Serial, string Carcode, string MobilePayCode,string InTime,string TradeNo)
        {
            this.OperatorId = OperatorId;
            this.PayMoney = PayMoney;
            this.Serial = Serial;
            this.Carcode = Carcode;
            this.MobilePayCode = MobilePayCode;
            this.InTime = InTime;
            this.TradeNo = TradeNo;
        }

        /// <summary>
        /// 接收推送支付查询
        /// </summary>
        /// <param name="TradeNo"></param>
        /// <returns></returns>
        public virtual QueryRet QueryPush(string TradeNo)
        {
            // Push handling falls back to the ordinary Query here, and to Refund below, unless a
            // subclass overrides these methods.
            return Query(TradeNo);
        }
        /// <summary>
        /// 接收推送的退款
        /// </summary>
        /// <param name="TradeNo"></param>
        /// <returns></returns>
        public virtual PayOnLineRet RefundPush(string TradeNo, string refund_amount, string refund_reason)
        {
            return Refund(TradeNo, refund_amount, refund_reason);
        }

        /// <summary>
        /// 元转分，如 "12.34" 为 "1234"
        /// </summary>
        protected static string ToFen(string yuan)
        {
            // Convert.ToDecimal("12.34") times 100 gives 1234.00, which converts to 1234. A third
            // decimal rounds to even, so "0.125" gives 12. A null string gives "0", and
            // non-numeric text throws FormatException.
            return Convert.ToInt32(Convert.ToDecimal(yuan) * 100).ToString();
        }

        /// <summary>
        /// 生成body
        /// </summary>
        /// <returns></returns>
        public string BuildBody()
        {
            // The body always has three comma-separated parts: the store name, the car code or
            // padded serial, and InTime.
            string body = GetStoreName();
            // The car code takes priority over the serial when both are set.
            if (!string.IsNullOrEmpty(Carcode))
            {
                body += "," + Carcode;
            }
            else if (!string.IsNullOrEmpty(Serial))
            {
                // Leading zeros are stripped, then the serial is padded back to at least 8 digits.
                // For example, 00012345 stays 00012345 and 0 becomes 00000000, while longer
                // serials are kept whole.
                body += "," + Serial.TrimStart('0').PadLeft(8, '0') ;
            }
            else
            {
                // With neither value, the middle part stays empty, giving Store,,InTime.
                body += ",";
            }
            body += "," + InTime;

            return body;
        }
    }
}
