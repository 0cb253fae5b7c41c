/*
 * Stand-in for the payment SDK's refund and void types, which no registry serves.
 */
namespace Telbeto.PaymentSystem.Sdk.Types.ReversePayment;

/// <summary>
/// Returns an amount of an order.
/// </summary>
public class RefundRequest
{
    /// <summary>Order id.</summary>
    public string? OrderId { get; set; }

    /// <summary>Amount to return.</summary>
    public decimal Amount { get; set; }

    /// <summary>Currency of the amount.</summary>
    public Currency Currency { get; set; } = new();

    /// <summary>Customer's IP address.</summary>
    public string? IP { get; set; }
}

/// <summary>
/// Reply to a refund.
/// </summary>
public class RefundResponse : PaymentResponseBase
{
}

/// <summary>
/// Cancels an order.
/// </summary>
public class VoidRequest
{
    /// <summary>Order id.</summary>
    public string? OrderId { get; set; }

    /// <summary>Customer's IP address.</summary>
    public string? IP { get; set; }
}

/// <summary>
/// Reply to a void.
/// </summary>
public class VoidResponse : PaymentResponseBase
{
}
