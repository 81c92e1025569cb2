/*
 * Three integer enums that name payment outcomes, payment methods and payment platforms; the last
 * two start at 1, so a default zero value matches none of their members.
 */
namespace BelleRa
{
    public enum ZENRARENPaymentErrorCode {
        ZENRARENPayErrorCode_Success = 0,
        ZENRARENPayErrorCode_Timeout = 1
    }

    public enum PayType
    {
        /// <summary>
        /// Only this member has an explicit value; each later one adds 1, so ENTPAY is 19, and
        /// inserting or reordering members renumbers those after it.
        /// </summary>
        PayType_WeChat = 1,
        PayType_Alipay,
        PayType_Cash,
        PayType_QQWallet,
        PayType_JDWallet,
        PayType_PublicPraise,
        PayType_UnionpayQRCode,
        PayType_CommunityEBank,
        PayType_AnHuiNongJin,
        PayType_OwnBankCard,
        PayType_OtherBankCard,
        PayType_BestPay,
        PayType_ICBC,
        PayType_ACCOUNT,
        PayType_RED_PACKET,
        PayType_DCPAY,
        PayType_SUNING,
        PayType_UNION,
        PayType_ENTPAY
    }

    public enum ZENRARENPaymentPlatformEnum
    {
        /// <summary>
        /// Counted up from 1 as in PayType, so WangPuGuanJia is 20.
        /// </summary>
        ZENRARENPay_SaoBei = 1,
        ZENRARENPay_QianFang,
        ZENRARENPay_ShouQianBa,
        ZENRARENPay_SuiXingFu,
        ZENRARENPay_AnHuiNongJin,
        ZENRARENPay_HaoMaQi,
        ZENRARENPay_HeZiHaoDa,
        ZENRARENPay_JingDong,
        ZENRARENPay_QinHuangDaoBank,
        ZENRARENPay_CaiKeDuo,
        ZENRARENPay_FuYou,
        ZENRARENPay_SuiXingFuDuiJie,
        ZENRARENPay_LiMaFu,
        ZENRARENPay_YiXinZhiFu,
        ZENRARENPay_LaKaLa,
        ZENRARENPay_ZhangYin,
        ZENRARENPay_KaiDianBao,
        ZENRARENPay_YiShengZhiFu,
        ZENRARENPay_XingYiFu,
        ZENRARENPay_WangPuGuanJia
    }
}
