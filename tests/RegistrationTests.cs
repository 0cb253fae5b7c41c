/*
 * Tests of the plug-in as a host joins it: registration, resolution and parameters.
 */
using Microsoft.Extensions.DependencyInjection;
using Telbeto.PaymentSystem.Sdk;
using Xunit;

namespace Telbeto.PaymentSystem.Akbank.Tests;

public class RegistrationTests
{
    /// <summary>
    /// A parameters type other than AkbankInhouseSystemParameters, with no members of its own.
    /// </summary>
    private sealed class OtherParameters : SystemParametersBase
    {
    }

    /// <summary>
    /// Registers the plug-in on a fresh collection and resolves it by its definition's key within a
    /// new scope.
    /// </summary>
    private static SystemBase Resolve()
    {
        var provider = new ServiceCollection().AddAkbankInhouseSystem().BuildServiceProvider();
        return provider.CreateScope().ServiceProvider
            .GetRequiredKeyedService<SystemBase>(SystemBase.GetDefinition<AkbankInhouseSystem>().Key);
    }

    [Fact]
    public void ResolvesKeyedSystemWithItsAttributes()
    {
        var system = Assert.IsType<AkbankInhouseSystem>(Resolve());

        Assert.Equal("akbank-inhouse", SystemBase.GetDefinition<AkbankInhouseSystem>().Key);
        // The property pattern checks all four capability flags at once.
        Assert.True(system.Attributes is { DirectPayment: true, SecurePayment: true, RewardQuery: true, TransactionStatusQuery: true });
        Assert.Equal(typeof(AkbankInhouseSystemParameters), system.Attributes.ParametersTypeDefinition);
    }

    [Fact]
    public void SetSystemParametersRejectsAnotherParametersType()
    {
        // SetSystemParameters is expected to throw InvalidCastException for a foreign parameters
        // type instead of ignoring it.
        Assert.Throws<InvalidCastException>(() => Resolve().SetSystemParameters(new OtherParameters()));
    }
}
