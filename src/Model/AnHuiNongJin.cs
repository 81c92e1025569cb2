namespace BelleRa.Model.AnHuiNongJin
{
    /// <summary>
    /// 安徽农金POS终端信息（签到的输入和结果）
    /// </summary>
    public class AHNongJinTerminalInfo
    {
        public string merchant_no = "";
        /// <summary>
        /// 终端PIN_KEY
        /// </summary>
        public string merchant_key = "";
        public string terminal_no = "";
        /// <summary>
        /// 签到下发的批次号
        /// </summary>
        public string batch_no = "";
        /// <summary>
        /// 签到下发的工作密钥，支付、查询、退款时作为access_token
        /// </summary>
        public string work_key = "";
    }
}
