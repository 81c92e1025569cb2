/*
 * Assigns explicit codes to five payment kinds; the sequence skips 2.
 */
namespace BelleRa.ShouQianBaPayment
{
    public enum ShouQianBaPayTypeEnum
    {
        ShouQianBaPayType_Alipay = 1,
        ShouQianBaPayType_WeChat = 3,
        ShouQianBaPayType_BaiDu = 4,
        ShouQianBaPayType_JDPay = 5,
        ShouQianBaPayType_QQPay = 6
    }
}
