/*
 * Holds the service-provider fields sent to activate a terminal and the terminal number and key
 * that come back. ReadTerminalInfo fills the latter from the terminal_sn and terminal_key reply
 * fields.
 */
namespace BelleRa.Model.ShouQianBa
{
    /// <summary>
    /// 服务商激活信息（收钱吧、翼新支付）
    /// </summary>
    public class SQBServiceProviderInfo
    {
        public string vendor_sn = "";
        public string vendor_key = "";
        public string appid = "";
        public string code = "";
        public string device_id = "";
    }

    /// <summary>
    /// 终端号和终端密钥（激活、签到的结果）
    /// </summary>
    public class SQBTerminalInfo
    {
        public string terminal_sn = "";
        public string terminal_key = "";
    }
}
