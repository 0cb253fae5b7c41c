/*
 * Reward block of a reply: the CCB reward balance and its description.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankRewardResponseModel
{
    public decimal CcbBalanceRewardAmount { get; set; }

    public string? CcbRewardDesc { get; set; }
}
