using BelleRa.Model;
using BelleRa.Model.AnHuiNongJin;
using BelleRa.Model.ShouQianBa;

namespace BelleRa
{
    /// <summary>
    /// 条码支付结果委托（用户扫码支付的最终结果也经由此委托）
    /// </summary>
    public delegate void OnlinePaymentBarCodePayResultDelegate(PaymentResultInfo paymentResult);

    /// <summary>
    /// 用户扫码支付的二维码委托，二维码内容在m_qrcode_url
    /// </summary>
    public delegate void OnlinePaymentUserScanQRCodePayResultDelegate(PaymentResultInfo paymentResult);

    /// <summary>
    /// 交易查询结果委托
    /// </summary>
    public delegate void OnlinePaymentPayQueryResultDelegate(PaymentResultInfo queryResult);

    /// <summary>
    /// 交易退款结果委托
    /// </summary>
    public delegate void OnlinePaymentPayRefundResultDelegate(PaymentResultInfo refundResult);

    /// <summary>
    /// 子商户信息查询结果委托
    /// </summary>
    public delegate void OnlinePaymentMerchantsQueryResultDelegate(MerchantsQueryResultInfo merchantsQueryResult);

    /// <summary>
    /// 收钱吧服务商激活结果委托，激活被拒绝时为null
    /// </summary>
    public delegate void OnlinePaymentShouQianBaPayActivateResultDelegate(SQBTerminalInfo activateResult);

    /// <summary>
    /// 收钱吧终端签到结果委托，签到被拒绝时为null
    /// </summary>
    public delegate void OnlinePaymentShouQianBaPayCheckInResultDelegate(SQBTerminalInfo checkInResult);

    /// <summary>
    /// 安徽农金POS签到结果委托，签到被拒绝时为null
    /// </summary>
    public delegate void OnlinePaymentAnHuiNongJinPayCheckInResultDelegate(AHNongJinTerminalInfo checkInResult);

    /// <summary>
    /// 翼新支付服务商激活结果委托，激活被拒绝时为null
    /// </summary>
    public delegate void OnlinePaymentYiXinZhiFuPayActivateResultDelegate(SQBTerminalInfo activateResult);
}
