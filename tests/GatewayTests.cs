/*
 * Tests of the server-side jobs through the plug-in as a host joins it, against the stand-in
 * gateway started on a loopback port.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Telbeto.PaymentSystem.Sdk;
using Telbeto.PaymentSystem.Sdk.Types;
using Telbeto.PaymentSystem.Sdk.Types.Order;
using Telbeto.PaymentSystem.Sdk.Types.OrderCheck;
using Telbeto.PaymentSystem.Sdk.Types.Reward;
using Xunit;

namespace Telbeto.PaymentSystem.Akbank.Tests;

/// <summary>
/// Each test class that declares this as its class fixture gets one instance, so its tests share
/// one running gateway; orders use fresh ids so they don't collide.
/// </summary>
public sealed class GatewayFixture : IAsyncLifetime
{
    public const string SecretKey = "test-secret-key";

    /// <summary>
    /// Port 0 lets the OS choose a free loopback port, which the tests read back from Gateway.Urls
    /// after start. The gateway gets the same merchant id, terminal id and secret key that System
    /// gives the plug-in, so signed requests match unless another key is passed.
    /// </summary>
    public WebApplication Gateway { get; } = AkbankGateway.Gateway.Build([
        "--urls", "http://127.0.0.1:0", "--MerchantSafeId", "M1", "--TerminalSafeId", "T1",
        "--SecretKey", SecretKey, "--Logging:LogLevel:Default", "Warning"]);

    /// <summary>
    /// xUnit awaits this before the class's first test, so every Gateway.Urls lookup sees the bound
    /// address.
    /// </summary>
    public Task InitializeAsync() => Gateway.StartAsync();

    public Task DisposeAsync() => Gateway.DisposeAsync().AsTask();

    /// <summary>
    /// Each call builds a new service provider and scope, then resolves the keyed system by its
    /// definition key. The optional key lets a test sign with a secret the gateway rejects. Host
    /// and ThreeDSecureUrl are paths on the gateway's first address.
    /// </summary>
    public AkbankInhouseSystem System(string secretKey = SecretKey)
    {
        var provider = new ServiceCollection().AddAkbankInhouseSystem().BuildServiceProvider();
        var system = (AkbankInhouseSystem)provider.CreateScope().ServiceProvider
            .GetRequiredKeyedService<SystemBase>(SystemBase.GetDefinition<AkbankInhouseSystem>().Key);
        system.SetSystemParameters(new AkbankInhouseSystemParameters
        {
            MerchantSafeId = "M1",
            TerminalSafeId = "T1",
            SecretKey = secretKey,
            Host = Gateway.Urls.First() + "/api/v1/payment/virtualpos/transaction/process",
            ThreeDSecureUrl = Gateway.Urls.First() + "/securepay",
        });
        return system;
    }

    /// <summary>
    /// A new "N" GUID gives each order a 32-digit id. The expiry year is always next year relative
    /// to the clock, so the card stays valid.
    /// </summary>
    public static OrderRequest Order(OrderChargeType chargeType, string cardNumber = "4355084355084358") => new()
    {
        OrderId = Guid.NewGuid().ToString("N"),
        ChargeType = chargeType,
        TotalAmount = 150.50m,
        Currency = new Currency { Number = 949 },
        Email = "customer@example.com",
        IP = "127.0.0.1",
        ReturnURL = new Uri("http://shop.example/return"),
        CreditCard = new CreditCard
        {
            CardHolderName = "Jane Doe", CardNumber = cardNumber, Cvv = "000",
            ExpireMonth = 12, ExpireYear = DateTime.Now.Year + 1,
        },
    };
}

public class GatewayTests(GatewayFixture fixture) : IClassFixture<GatewayFixture>
{
    private static readonly Currency Lira = new() { Number = 949 };

    /// <summary>
    /// The order id is read from the response dictionary under the dotted key, so follow-up calls
    /// use the id the payment response carries. Error becomes the assertion message when payment
    /// fails.
    /// </summary>
    private async Task<string> PayAsync(OrderChargeType chargeType, string cardNumber = "4355084355084358")
    {
        var response = await fixture.System().PayAsync(GatewayFixture.Order(chargeType, cardNumber));
        Assert.True(response.Success, response.Error);
        return response.ResponseAsDictionary!["OrderModel.OrderId"];
    }

    private Task<OrderStatusResult> InquireAsync(string orderId) =>
        fixture.System().InquiryOrderAsync(new OrderStatusQuery { OrderId = orderId });

    [Fact]
    public async Task SaleIsInquiredAsPaid()
    {
        // A completed sale is expected to inquire as Inquired with Success true.
        var status = await InquireAsync(await PayAsync(OrderChargeType.Auth));

        Assert.Equal(ResultType.Inquired, status.ResultType);
        Assert.True(status.Success);
    }

    [Fact]
    public async Task PreAuthorisationIsPaidOnceCommitted()
    {
        // A pre-authorisation alone inquires as not paid; only after committing the full 150.50
        // does the inquiry report success.
        var orderId = await PayAsync(OrderChargeType.PreAuth);
        Assert.False((await InquireAsync(orderId)).Success);

        var commit = await fixture.System().ProvisionCommitAsync(new() { OrderId = orderId, Amount = 150.50m, Currency = Lira });

        Assert.True(commit.Success, commit.Error);
        Assert.True((await InquireAsync(orderId)).Success);
    }

    [Fact]
    public async Task RefundReturnsPartOfAnOrder()
    {
        // Refunds 50 of the 150.50 paid, so a partial amount is accepted.
        var refund = await fixture.System().RefundAsync(new() { OrderId = await PayAsync(OrderChargeType.Auth), Amount = 50m, Currency = Lira });

        Assert.True(refund.Success, refund.Error);
    }

    [Fact]
    public async Task VoidCancelsAnOrder()
    {
        var result = await fixture.System().VoidAsync(new() { OrderId = await PayAsync(OrderChargeType.Auth) });

        Assert.True(result.Success, result.Error);
    }

    [Fact]
    public async Task RewardQueryReadsTheCardsBalance()
    {
        // This card number is paid with only here, so the balance depends on this payment. The
        // expected reward is a hundredth of it: 150.50 / 100 = 1.505.
        await PayAsync(OrderChargeType.Auth, "4111111111111111");

        var result = await fixture.System().RewardQueryAsync(new RewardQuery
        {
            CreditCard = GatewayFixture.Order(OrderChargeType.Auth, "4111111111111111").CreditCard,
            Currency = Lira,
        });

        Assert.Equal(PointQueryResultType.Queried, result.ResultType);
        Assert.Equal(150.50m / 100, result.Reward!.Amount);
        Assert.NotNull(result.Reward.Name);
    }

    [Fact]
    public async Task DeclineJoinsHostMessageAndCode()
    {
        // This card differs from the default only in its last digit. The test expects the host
        // message and code joined as "message | code".
        var response = await fixture.System().PayAsync(GatewayFixture.Order(OrderChargeType.Auth, "4355084355084359"));

        Assert.False(response.Success);
        Assert.Equal("Invalid card number | 14", response.Error);
    }

    [Fact]
    public async Task NonSuccessStatusFailsEveryCall()
    {
        // With a wrong key the gateway refuses the request, and each entry point must report
        // failure in its own way: payment with Success false and the gateway's body as Error,
        // reward query and inquiry with an Error result type rather than an exception.
        var system = fixture.System("wrong-key");

        var response = await system.PayAsync(GatewayFixture.Order(OrderChargeType.Auth));
        Assert.False(response.Success);
        Assert.Equal("auth-hash does not match the request body", response.Error);
        Assert.Equal(PointQueryResultType.Error, (await system.RewardQueryAsync(new RewardQuery { Currency = Lira })).ResultType);
        Assert.Equal(ResultType.Error, (await system.InquiryOrderAsync(new OrderStatusQuery { OrderId = "any" })).ResultType);
    }

    [Fact]
    public async Task ClientPostsJsonWithOrWithoutHeaders()
    {
        // The client is resolved directly, without the keyed system. The HMAC-SHA512 is taken over
        // JsonSerializer's default output for the same object, so it matches only if the client
        // sends those exact bytes.
        var client = new ServiceCollection().AddAkbankInhouseSystem().BuildServiceProvider().GetRequiredService<AkbankInhouseSystemClient>();
        var host = fixture.Gateway.Urls.First() + "/api/v1/payment/virtualpos/transaction/process";
        var req = new { TxnCode = "9999", Terminal = new { MerchantSafeId = "M1", TerminalSafeId = "T1" } };
        var hash = Convert.ToBase64String(HMACSHA512.HashData(
            Encoding.UTF8.GetBytes(GatewayFixture.SecretKey), Encoding.UTF8.GetBytes(JsonSerializer.Serialize(req))));

        var signed = await client.ExecuteAsync(host, req, new Dictionary<string, string> { { "auth-hash", hash } });
        // The cast reaches the overload without headers, so no auth-hash is sent.
        var unsigned = await ((ISystemClient<object>)client).ExecuteAsync(host, req);

        Assert.True(signed.IsSuccessStatusCode);
        Assert.Contains("\"HostResponseCode\":\"12\"", signed.ResponseContent);
        // A 401 comes back as a status code and body rather than an exception.
        Assert.Equal(401, unsigned.StatusCode);
        Assert.Equal("auth-hash does not match the request body", unsigned.ResponseContent);
    }

    [Fact]
    public async Task UnknownOrderIsInquiredUnpaid()
    {
        // An id never paid is still Inquired but not successful, which separates unpaid from an
        // Error result.
        var status = await InquireAsync("unknown-order");

        Assert.Equal(ResultType.Inquired, status.ResultType);
        Assert.False(status.Success);
    }
}
