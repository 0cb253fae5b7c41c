/*
 * Terminal block of every request: the merchant's and terminal's safe ids.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankTerminalModel
{
    public string? MerchantSafeId { get; set; }

    public string? TerminalSafeId { get; set; }
}
