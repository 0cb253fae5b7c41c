/*
 * Provision commit request body (txnCode 1005), naming the pre-authorised order to capture.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankProvisionCommitRequest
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
