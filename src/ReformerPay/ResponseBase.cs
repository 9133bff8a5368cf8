using LitJson;

namespace WxAliLib.ReformerPay
{
    /// <summary>
    /// 响应基类
    /// </summary>
    public abstract class ResponseBase
    {
        /// <summary>
        /// 返回码(0000表示成功，非0000表示错误)
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 返回码描述 
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 扩展字段
        /// </summary>
        public string request_id { get; set; }
        /// <summary>
        /// 错误码  针对错误返回码，通过该字段可获取具体错误状态
        /// </summary>
        public string sub_code { get; set; }
        /// <summary>
        ///  错误信息 针对错误代码，通过该字段可获取错误详细描述信息。
        /// </summary>
        public string sub_msg { get; set; }
        /// <summary>
        /// 响应业务集合
        /// </summary>
        public JsonData data { get; set; }
    }
}
