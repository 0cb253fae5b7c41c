/*
 * Registers the gateway with dependency injection: a typed HTTP client for transport and a scoped
 * SystemBase implementation keyed by the Key in its SystemDefinition attribute.
 */
using Telbeto.PaymentSystem.Akbank;
using Telbeto.PaymentSystem.Sdk;

namespace Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Extension methods for <see cref="IServiceCollection"/> to add Akbank Inhouse payment system services.
/// </summary>
public static class AkbankInhouseVpsExtension
{
    /// <summary>
    /// Adds the Akbank Inhouse payment system services to the specified <see cref="IServiceCollection"/>.
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/> to add services to.</param>
    /// <returns>A reference to the <see cref="IServiceCollection"/> after the operation has completed.</returns>
    public static IServiceCollection AddAkbankInhouseSystem(this IServiceCollection services)
    {
        // The registration key is read from the class metadata rather than repeated here.
        var systemDefinition = SystemBase.GetDefinition<AkbankInhouseSystem>();

        services.AddHttpClient<AkbankInhouseSystemClient>();
        // Each scope gets a fresh instance, so parameters set through SetSystemParameters stay
        // within that scope.
        services.AddKeyedScoped<SystemBase, AkbankInhouseSystem>(systemDefinition.Key);

        return services;
    }
}
