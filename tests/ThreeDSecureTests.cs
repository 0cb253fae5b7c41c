/*
 * Tests of the 3-D Secure form: its fields and hash, and the form posted to the stand-in gateway.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Telbeto.PaymentSystem.Sdk.Types.Order;
using Xunit;

namespace Telbeto.PaymentSystem.Akbank.Tests;

/// <summary>
/// This class gets its own fixture instance, separate from GatewayTests.
/// </summary>
public class ThreeDSecureTests(GatewayFixture fixture) : IClassFixture<GatewayFixture>
{
    /// <summary>
    /// The expected hash input is these fields' values concatenated in this order, with absent
    /// fields as empty strings. cardHolderName is not listed, so it is sent but not signed.
    /// </summary>
    private static readonly string[] SigningOrder =
    [
        "paymentModel", "txnCode", "merchantSafeId", "terminalSafeId", "orderId", "lang", "amount",
        "ccbRewardAmount", "pcbRewardAmount", "xcbRewardAmount", "currencyCode", "installCount", "okUrl",
        "failUrl", "emailAddress", "subMerchantId", "creditCard", "expiredDate", "cvv", "randomNumber",
        "requestDateTime", "b2bIdentityNumber",
    ];

    /// <summary>
    /// The regex matches FormBuilder's exact hidden-input markup and HTML-decodes names and values,
    /// which Build encodes. A repeated field name would make ToDictionary throw.
    /// </summary>
    private async Task<(string Action, Dictionary<string, string> Fields)> FormAsync(OrderRequest order)
    {
        var form = await fixture.System().Create3dPaymentAsync(order);
        Assert.True(form.Success);
        var fields = Regex.Matches(form.Content!, "<input type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\">")
            .ToDictionary(m => WebUtility.HtmlDecode(m.Groups[1].Value), m => WebUtility.HtmlDecode(m.Groups[2].Value));
        return (WebUtility.HtmlDecode(Regex.Match(form.Content!, "action=\"([^\"]*)\"").Groups[1].Value), fields);
    }

    private async Task<string> PostAsync(Dictionary<string, string> fields)
    {
        // With redirects off, the 303 and its Location header can be read instead of followed to
        // the shop address.
        using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var response = await client.PostAsync(fixture.Gateway.Urls.First() + "/securepay", new FormUrlEncodedContent(fields));
        Assert.Equal(HttpStatusCode.SeeOther, response.StatusCode);
        return response.Headers.Location!.ToString();
    }

    [Fact]
    public async Task FormCarriesOverriddenInputsAndTheirHash()
    {
        var order = GatewayFixture.Order(OrderChargeType.Auth);
        // Overrides replace the computed amount and add subMerchantId, and the hash must cover the
        // overridden values.
        order.OverrideFields = new() { ["amount"] = "99.90", ["subMerchantId"] = "SUB-1" };

        var (action, fields) = await FormAsync(order);

        Assert.Equal(fixture.Gateway.Urls.First() + "/securepay", action);
        Assert.Equal("M1", fields["merchantSafeId"]);
        Assert.Equal("T1", fields["terminalSafeId"]);
        Assert.Equal(order.OrderId, fields["orderId"]);
        Assert.Equal("99.90", fields["amount"]);
        Assert.Equal("SUB-1", fields["subMerchantId"]);
        Assert.Equal("Jane Doe", fields["cardHolderName"]);
        // For example, with amount "99.90" that string sits between the lang and ccbRewardAmount
        // values.
        var signed = string.Concat(SigningOrder.Select(name => fields.GetValueOrDefault(name, string.Empty)));
        Assert.Equal(Convert.ToBase64String(HMACSHA512.HashData(Encoding.UTF8.GetBytes(GatewayFixture.SecretKey), Encoding.UTF8.GetBytes(signed))), fields["hash"]);
    }

    [Fact]
    public async Task PostedFormLeadsToOkUrlAndPaysTheOrder()
    {
        var order = GatewayFixture.Order(OrderChargeType.Auth);
        var (_, fields) = await FormAsync(order);

        // A correctly signed form redirects to the return URL with success=true, and the order
        // then inquires as paid.
        Assert.Equal("http://shop.example/return?success=true", await PostAsync(fields));
        Assert.True((await fixture.System().InquiryOrderAsync(new() { OrderId = order.OrderId })).Success);
    }

    [Fact]
    public async Task TamperedFormLeadsToFailUrl()
    {
        var (_, fields) = await FormAsync(GatewayFixture.Order(OrderChargeType.Auth));
        // Changing the amount after signing breaks the hash, so the gateway redirects to the
        // failure URL.
        fields["amount"] = "1.00";

        Assert.Equal("http://shop.example/return?success=false", await PostAsync(fields));
    }
}
