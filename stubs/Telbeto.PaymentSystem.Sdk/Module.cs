/*
 * Stand-in for the payment SDK's module interfaces, which no registry serves: each names one
 * group of operations a payment system may offer.
 */
using Telbeto.PaymentSystem.Sdk.Types.Order;
using Telbeto.PaymentSystem.Sdk.Types.OrderCheck;
using Telbeto.PaymentSystem.Sdk.Types.Provision;
using Telbeto.PaymentSystem.Sdk.Types.ReversePayment;
using Telbeto.PaymentSystem.Sdk.Types.Reward;

namespace Telbeto.PaymentSystem.Sdk.Module;

/// <summary>
/// Direct card payment and provision commit.
/// </summary>
public interface ICardPaymentModule
{
    /// <summary>Pays an order.</summary>
    Task<OrderResponse> PayAsync(OrderRequest order);

    /// <summary>Captures a pre-authorised order.</summary>
    Task<ProvisionCommitResponse> ProvisionCommitAsync(ProvisionCommitModel model);
}

/// <summary>
/// 3-D Secure card payment.
/// </summary>
public interface I3dSecureCardModule
{
    /// <summary>Builds the form that starts a 3-D Secure payment.</summary>
    Task<RedirectionPaymentForm> Create3dPaymentAsync(OrderRequest model);
}

/// <summary>
/// Refund and void.
/// </summary>
public interface IReversePaymentModule
{
    /// <summary>Returns an amount of an order.</summary>
    Task<RefundResponse> RefundAsync(RefundRequest model);

    /// <summary>Cancels an order.</summary>
    Task<VoidResponse> VoidAsync(VoidRequest model);
}

/// <summary>
/// Reward balance query.
/// </summary>
public interface IRewardModule
{
    /// <summary>Reads a card's reward balance.</summary>
    Task<RewardQueryResult> RewardQueryAsync(RewardQuery query);
}

/// <summary>
/// Order status inquiry.
/// </summary>
public interface ITransactionInquiryModule
{
    /// <summary>Says whether an order is paid.</summary>
    Task<OrderStatusResult> InquiryOrderAsync(OrderStatusQuery query);
}
