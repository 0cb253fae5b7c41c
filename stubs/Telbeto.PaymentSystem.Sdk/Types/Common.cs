/*
 * Stand-in for the payment SDK's shared request and response types, which no registry serves:
 * currency, card and the fields every payment operation's reply holds.
 */
namespace Telbeto.PaymentSystem.Sdk.Types;

/// <summary>
/// A currency by its ISO 4217 numeric code.
/// </summary>
public class Currency
{
    /// <summary>ISO 4217 numeric code, such as 949 for TRY.</summary>
    public int Number { get; set; }
}

/// <summary>
/// A payment card.
/// </summary>
public class CreditCard
{
    /// <summary>Name on the card.</summary>
    public string? CardHolderName { get; set; }

    /// <summary>Card number.</summary>
    public string? CardNumber { get; set; }

    /// <summary>Security code.</summary>
    public string? Cvv { get; set; }

    /// <summary>Expiry month, 1 to 12.</summary>
    public int ExpireMonth { get; set; }

    /// <summary>Expiry year.</summary>
    public int ExpireYear { get; set; }
}

/// <summary>
/// Reply of a payment operation.
/// </summary>
public abstract class PaymentResponseBase
{
    /// <summary>Raw reply body.</summary>
    public string? Content { get; set; }

    /// <summary>Reply fields by path.</summary>
    public Dictionary<string, string>? ResponseAsDictionary { get; set; }

    /// <summary>True when the operation was approved.</summary>
    public bool Success { get; set; }

    /// <summary>Why it was not.</summary>
    public string? Error { get; set; }
}
