/*
 * Card block of requests; ExpireDate is the padded two-digit month followed by the year.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankCardModel
{
    public string? CardHolderName { get; set; }

    public string? CardNumber { get; set; }

    public string? Cvv2 { get; set; }

    public string? ExpireDate { get; set; }
}
