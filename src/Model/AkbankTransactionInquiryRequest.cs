/*
 * Order status inquiry request body (txnCode 1010), naming only the order.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankTransactionInquiryRequest
{
    public string? Version { get; set; }

    public string? TxnCode { get; set; }

    public string? RequestDateTime { get; set; }

    public string? RandomNumber { get; set; }

    public AkbankTerminalModel? Terminal { get; set; }

    public AkbankOrderModel? Order { get; set; }
}
