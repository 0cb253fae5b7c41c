/*
 * Transaction block of requests: the amount in invariant culture and the ISO 4217 numeric
 * currency code.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankTransactionModel
{
    public string? Amount { get; set; }

    public int CurrencyCode { get; set; }

    public int MotoInd { get; set; }

    public int Installment { get; set; }
}
