/*
 * Stand-in for the payment SDK's order types, which no registry serves.
 */
namespace Telbeto.PaymentSystem.Sdk.Types.Order;

/// <summary>
/// How an order is charged.
/// </summary>
public enum OrderChargeType
{
    /// <summary>Sale.</summary>
    Auth,

    /// <summary>Pre-authorisation, captured later.</summary>
    PreAuth,
}

/// <summary>
/// An order to pay.
/// </summary>
public class OrderRequest
{
    /// <summary>Order id.</summary>
    public string OrderId { get; set; } = string.Empty;

    /// <summary>How the order is charged.</summary>
    public OrderChargeType ChargeType { get; set; }

    /// <summary>Amount to charge.</summary>
    public decimal TotalAmount { get; set; }

    /// <summary>Currency of the amount.</summary>
    public Currency Currency { get; set; } = new();

    /// <summary>Installment count.</summary>
    public int? Installment { get; set; }

    /// <summary>Language of the payment pages.</summary>
    public string? TwoLetterLanguage { get; set; }

    /// <summary>Where a 3-D Secure payment returns.</summary>
    public Uri ReturnURL { get; set; } = null!;

    /// <summary>Customer's email.</summary>
    public string? Email { get; set; }

    /// <summary>Customer's IP address.</summary>
    public string? IP { get; set; }

    /// <summary>Card to charge.</summary>
    public CreditCard CreditCard { get; set; } = new();

    /// <summary>Fields that replace or add to the system's own.</summary>
    public Dictionary<string, object>? OverrideFields { get; set; }
}

/// <summary>
/// Reply to a payment.
/// </summary>
public class OrderResponse : PaymentResponseBase
{
}

/// <summary>
/// A form that takes the customer to the payment page.
/// </summary>
public class RedirectionPaymentForm
{
    /// <summary>HTML of the form.</summary>
    public string? Content { get; set; }

    /// <summary>True when the form was built.</summary>
    public bool Success { get; set; }
}
