/*
 * Order status inquiry reply: one detail per transaction made on the order.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankTransactionResponse : AkbankResponseBase
{
    public List<AkbankTransactionResponseModel>? TxnDetailList { get; set; }
}
