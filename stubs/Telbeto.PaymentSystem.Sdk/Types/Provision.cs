/*
 * Stand-in for the payment SDK's provision types, which no registry serves.
 */
namespace Telbeto.PaymentSystem.Sdk.Types.Provision;

/// <summary>
/// Captures a pre-authorised order.
/// </summary>
public class ProvisionCommitModel
{
    /// <summary>Order id.</summary>
    public string? OrderId { get; set; }

    /// <summary>Amount to capture.</summary>
    public decimal Amount { get; set; }

    /// <summary>Currency of the amount.</summary>
    public Currency Currency { get; set; } = new();

    /// <summary>Customer's IP address.</summary>
    public string? IP { get; set; }
}

/// <summary>
/// Reply to a provision commit.
/// </summary>
public class ProvisionCommitResponse : PaymentResponseBase
{
}
