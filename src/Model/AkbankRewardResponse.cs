/*
 * Reward query reply; Reward is read only when Success is true.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankRewardResponse : AkbankResponseBase
{
    public AkbankRewardResponseModel Reward { get; set; } = new();
}
