/*
 * Reward query request body (txnCode 1002), with the card whose balance is read.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankRewardQueryRequest
{
    public string? Version { get; set; }

    public string? TxnCode { get; set; }

    public string? RequestDateTime { get; set; }

    public string? RandomNumber { get; set; }

    public AkbankTerminalModel? Terminal { get; set; }

    public AkbankCardModel? Card { get; set; }

    public AkbankTransactionModel? Transaction { get; set; }

    public AkbankCustomerModel? Customer { get; set; }
}
