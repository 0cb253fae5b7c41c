/*
 * Fields every reply holds: the host's response code ("00" on approval), its message and the
 * success flag.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankResponseBase
{
    public string? HostResponseCode { get; set; }

    public string? HostMessage { get; set; }

    public bool Success { get; set; }
}
