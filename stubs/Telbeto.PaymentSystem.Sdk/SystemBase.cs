/*
 * Stand-in for the payment SDK's core types, which no registry serves: the base class a payment
 * system derives from, its definition and parameter attributes, and the HTTP client contract.
 */
using System.Reflection;

namespace Telbeto.PaymentSystem.Sdk;

/// <summary>
/// Base class of every payment system a host loads.
/// </summary>
public abstract class SystemBase
{
    /// <summary>
    /// What the system supports and which parameters type it takes.
    /// </summary>
    public abstract SystemAttributes Attributes { get; }

    /// <summary>
    /// Stores the merchant's parameters that every later call reads.
    /// </summary>
    public abstract void SetSystemParameters(SystemParametersBase parameters);

    /// <summary>
    /// Reads the <see cref="SystemDefinitionAttribute"/> of <typeparamref name="T"/>.
    /// </summary>
    public static SystemDefinitionAttribute GetDefinition<T>() where T : SystemBase =>
        typeof(T).GetCustomAttribute<SystemDefinitionAttribute>()
        ?? throw new InvalidOperationException($"{typeof(T).Name} has no SystemDefinition attribute.");
}

/// <summary>
/// Names a payment system: its id, registration key and display name.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class SystemDefinitionAttribute : Attribute
{
    /// <summary>Unique id of the system.</summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>Key the system is registered under.</summary>
    public string Key { get; set; } = string.Empty;

    /// <summary>Display name.</summary>
    public string Name { get; set; } = string.Empty;
}

/// <summary>
/// The features a payment system offers.
/// </summary>
public class SystemAttributes
{
    /// <summary>Direct (non 3-D) card payment.</summary>
    public bool DirectPayment { get; set; }

    /// <summary>3-D Secure card payment.</summary>
    public bool SecurePayment { get; set; }

    /// <summary>Reward balance query.</summary>
    public bool RewardQuery { get; set; }

    /// <summary>Order status query.</summary>
    public bool TransactionStatusQuery { get; set; }

    /// <summary>The system's parameters type.</summary>
    public Type? ParametersTypeDefinition { get; set; }
}

/// <summary>
/// Base class of a payment system's parameters.
/// </summary>
public abstract class SystemParametersBase
{
}

/// <summary>
/// Marks a property of a parameters type as a system parameter.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class SystemParameterAttribute : Attribute
{
    /// <summary>The value is secret and is not shown.</summary>
    public bool Sensetive { get; set; }

    /// <summary>The merchant may change the value.</summary>
    public bool Editable { get; set; } = true;
}

/// <summary>
/// Sends a request to a payment system's server.
/// </summary>
public interface ISystemClient<TRequest>
{
    /// <summary>
    /// Posts <paramref name="req"/> to <paramref name="resourceUri"/>.
    /// </summary>
    Task<ExecuteResponse> ExecuteAsync(string resourceUri, TRequest req);
}

/// <summary>
/// HTTP status and body of a server's reply.
/// </summary>
public class ExecuteResponse
{
    /// <summary>HTTP status code.</summary>
    public int StatusCode { get; set; }

    /// <summary>Body text.</summary>
    public string ResponseContent { get; set; } = string.Empty;

    /// <summary>True for a 2xx status.</summary>
    public bool IsSuccessStatusCode => StatusCode is >= 200 and <= 299;
}
