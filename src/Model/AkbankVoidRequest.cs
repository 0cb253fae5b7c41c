/*
 * Void request body (txnCode 1003), naming only the order to cancel.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankVoidRequest
{
    public string? Version { get; set; }

    public string? TxnCode { get; set; }

    public string? RequestDateTime { get; set; }

    public string? RandomNumber { get; set; }

    public AkbankTerminalModel? Terminal { get; set; }

    public AkbankOrderModel? Order { get; set; }

    public AkbankCustomerModel? Customer { get; set; }
}
