/*
 * Reward block of a direct payment request; the amounts are reward points to spend.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

internal class AkbankRewardModel
{
    public string? CcbRewardAmount { get; set; }

    public string? PcbRewardAmount { get; set; }

    public string? XcbRewardAmount { get; set; }
}
