/*
 * Stand-in for the payment SDK's order status types, which no registry serves.
 */
namespace Telbeto.PaymentSystem.Sdk.Types.OrderCheck;

/// <summary>
/// Asks for an order's status.
/// </summary>
public class OrderStatusQuery
{
    /// <summary>Order id.</summary>
    public string? OrderId { get; set; }
}

/// <summary>
/// Outcome of a status query.
/// </summary>
public enum ResultType
{
    /// <summary>The status was read.</summary>
    Inquired,

    /// <summary>The query failed.</summary>
    Error,
}

/// <summary>
/// Reply to a status query.
/// </summary>
public class OrderStatusResult
{
    /// <summary>Outcome of the query.</summary>
    public ResultType ResultType { get; set; }

    /// <summary>True when the order is paid.</summary>
    public bool Success { get; set; }

    /// <summary>A failed query.</summary>
    public static OrderStatusResult ErrorOnQuery => new() { ResultType = ResultType.Error };
}
