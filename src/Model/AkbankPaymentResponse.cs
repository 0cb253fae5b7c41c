/*
 * Direct payment and provision commit replies are parsed into this type; the host response code
 * and message come from AkbankResponseBase.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankPaymentResponse : AkbankResponseBase
{
    public AkbankCardModel? CardModel { get; set; }

    public AkbankOrderModel? OrderModel { get; set; }

    public AkbankTransactionResponseModel? TransactionModel { get; set; }

    public AkbankCampaignResponseModel? Campaign { get; set; }
    
    public AkbankRewardResponseModel? Reward { get; set; }
}
