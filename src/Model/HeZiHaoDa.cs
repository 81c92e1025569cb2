/*
 * Declares the HeZiHaoDa app credentials and reply shape; the empty subclasses reuse the base
 * reply for each operation.
 */
namespace BelleRa.Model.HeZiHaoDa
{
    /// <summary>
    /// 合仔豪达支付参数
    /// </summary>
    public class HDParameterInfo
    {
        public string m_appID = "";
        public string m_appSecret = "";
    }

    /// <summary>
    /// 合仔豪达应答：result_code SUCCESS成功，USERPAYING顾客支付中，其余失败
    /// </summary>
    public class HDReturnInfo
    {
        /// <summary>
        /// These string codes differ from ReadReply's defaults of 0000 and 1001. SUCCESS and
        /// USERPAYING must therefore be passed to it as the success and paying codes.
        /// </summary>
        public string result_code { get; set; }
        public string errorDesc { get; set; }
        public string out_trade_no { get; set; }
        /// <summary>
        /// 交易金额，单位分
        /// </summary>
        public string total_fee { get; set; }
        public string code_url { get; set; }
    }

    public class HDBarcodePayReturnInfo : HDReturnInfo { }

    public class HDOrderQueryDataInfo : HDReturnInfo { }

    public class HDPayRefundReturnInfo : HDReturnInfo { }

    public class HDUserScanQRCodeReturnInfo : HDReturnInfo { }
}
