/*
 * Refund request body (txnCode 1002), with the order and the amount to return.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankRefundRequest
{
    public string? Version { get; set; }

    public string? TxnCode { get; set; }

    public string? RequestDateTime { get; set; }

    public string? RandomNumber { get; set; }

    public AkbankTerminalModel? Terminal { get; set; }

    public AkbankOrderModel? Order { get; set; }

    public AkbankTransactionModel? Transaction { get; set; }

    public AkbankCustomerModel? Customer { get; set; }
}
