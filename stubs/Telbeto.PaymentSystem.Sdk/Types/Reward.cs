/*
 * Stand-in for the payment SDK's reward types, which no registry serves.
 */
namespace Telbeto.PaymentSystem.Sdk.Types.Reward;

/// <summary>
/// Asks for a card's reward balance.
/// </summary>
public class RewardQuery
{
    /// <summary>Card to query.</summary>
    public CreditCard CreditCard { get; set; } = new();

    /// <summary>Amount the reward would be used on.</summary>
    public decimal? Amount { get; set; }

    /// <summary>Currency of the amount.</summary>
    public Currency Currency { get; set; } = new();

    /// <summary>Customer's IP address.</summary>
    public string? IP { get; set; }
}

/// <summary>
/// Outcome of a reward query.
/// </summary>
public enum PointQueryResultType
{
    /// <summary>The balance was read.</summary>
    Queried,

    /// <summary>The query failed.</summary>
    Error,
}

/// <summary>
/// A reward balance.
/// </summary>
public class RewardInfo
{
    /// <summary>Balance.</summary>
    public decimal Amount { get; set; }

    /// <summary>Name of the reward.</summary>
    public string? Name { get; set; }
}

/// <summary>
/// Reply to a reward query.
/// </summary>
public class RewardQueryResult
{
    /// <summary>Outcome of the query.</summary>
    public PointQueryResultType ResultType { get; set; }

    /// <summary>The balance, when queried.</summary>
    public RewardInfo? Reward { get; set; }

    /// <summary>A failed query.</summary>
    public static RewardQueryResult Error => new() { ResultType = PointQueryResultType.Error };
}
