/*
 * Customer block: payments send email and IP, other operations only IP.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankCustomerModel
{
    public string? EmailAddress { get; set; }

    public string? IpAddress { get; set; }
}
