namespace WxAliLib.ReformerPay
{
    /// <summary>
    /// 请求基类，T 为该请求的响应类型
    /// </summary>
    public abstract class RequestBase<T> where T : ResponseBase
    {
        /// <summary>
        /// 接口方法名
        /// </summary>
        public abstract string method { get; }
    }
}
