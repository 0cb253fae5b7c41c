/*
 * Direct payment request body; ExecuteAsync serializes these properties to JSON and
 * CreateAdditionalHeaders signs the same object, so the header covers these fields.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankPaymentRequest
{
    public string? Version { get; set; }

    public string? TxnCode { get; set; }

    public string? RequestDateTime { get; set; }

    public string? RandomNumber { get; set; }

    public AkbankTerminalModel? Terminal { get; set; }

    public AkbankCardModel? Card { get; set; }

    public AkbankRewardModel? Reward { get; set; }

    public AkbankTransactionModel? Transaction { get; set; }

    public AkbankCustomerModel? Customer { get; set; }
}
