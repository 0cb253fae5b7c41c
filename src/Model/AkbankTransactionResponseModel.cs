/*
 * One transaction of a reply: its txnCode and host response code.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankTransactionResponseModel
{
    public string? TxnCode { get; set; }

    public string? HostResponseCode { get; set; }
}
