/*
 * Gives four payment kinds fixed six-digit codes, not listed in numeric order.
 */
namespace BelleRa
{
    public enum QianFangPayTypeEnum
    {
        QianFangPayType_WeChat = 800201,
        QianFangPayType_Alipay = 800101,
        QianFangPayType_QQPay = 800601,
		QianFangPayType_YunShanFu = 800701
    }
}
