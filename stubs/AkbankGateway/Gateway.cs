/*
 * Stand-in for the bank's virtual POS gateway, which can't be had here. One merchant, whose ids
 * and secret key come from configuration, and orders kept in memory. A request whose auth-hash
 * header is not the base64 HMAC-SHA512 of its body under the secret key gets 401; any other gets
 * 200 with the host's ISO 8583 response code: 00 approved, 03 unknown terminal, 12 invalid
 * transaction, 13 invalid amount, 14 invalid card number, 25 unknown order, 54 expired card.
 * The 3-D Secure page takes the plug-in's signed form and sends the customer on to okUrl or failUrl.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace AkbankGateway;

/// <summary>
/// The stand-in gateway.
/// </summary>
public class Gateway
{
    private static readonly Dictionary<string, string> Messages = new()
    {
        { "00", "Approved" },
        { "03", "Invalid merchant" },
        { "12", "Invalid transaction" },
        { "13", "Invalid amount" },
        { "14", "Invalid card number" },
        { "25", "Unable to locate record" },
        { "54", "Expired card" },
    };

    /// <summary>
    /// The 3-D Secure form fields whose values, joined in this order, are signed into its hash.
    /// </summary>
    private static readonly string[] SecurePaymentHashItems =
    [
        "paymentModel", "txnCode", "merchantSafeId", "terminalSafeId", "orderId", "lang", "amount",
        "ccbRewardAmount", "pcbRewardAmount", "xcbRewardAmount", "currencyCode", "installCount", "okUrl",
        "failUrl", "emailAddress", "subMerchantId", "creditCard", "expiredDate", "cvv", "randomNumber",
        "requestDateTime", "b2bIdentityNumber",
    ];

    private readonly IConfiguration _merchant;
    private readonly Dictionary<string, Order> _orders = new();

    private Gateway(IConfiguration merchant)
    {
        _merchant = merchant;
    }

    /// <summary>
    /// Runs the gateway on the addresses given with --urls.
    /// </summary>
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// Builds the gateway from appsettings.json and the command line, which overrides it.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var gateway = new Gateway(app.Configuration);

        app.MapPost("/api/v1/payment/virtualpos/transaction/process", async (HttpRequest http) =>
        {
            var body = await new StreamReader(http.Body).ReadToEndAsync();
            if (http.Headers["auth-hash"] != gateway.Sign(body))
            {
                return Results.Text("auth-hash does not match the request body", statusCode: 401);
            }
            lock (gateway._orders)
            {
                return Results.Text(gateway.Process(JsonNode.Parse(body)!).ToJsonString(), "application/json");
            }
        });

        // A signed form with the merchant's ids and a valid card records the order under its
        // orderId, as a sale (3000) or a pre-authorisation (3004), and leads to okUrl.
        app.MapPost("/securepay", async (HttpRequest http) =>
        {
            var form = await http.ReadFormAsync();
            string Field(string name) => form[name].ToString();
            var location = Field("failUrl");
            lock (gateway._orders)
            {
                if (Field("hash") == gateway.Sign(string.Concat(SecurePaymentHashItems.Select(Field))) &&
                    gateway.IsMerchant(Field("merchantSafeId"), Field("terminalSafeId")) &&
                    CardError(Field("creditCard"), Field("expiredDate")) is null &&
                    Field("txnCode") is "3000" or "3004" &&
                    decimal.TryParse(Field("amount"), CultureInfo.InvariantCulture, out var amount) &&
                    int.TryParse(Field("currencyCode"), out var currencyCode))
                {
                    gateway.Record(Field("orderId"), Field("txnCode") == "3000" ? "1000" : "1004", amount, currencyCode, Field("creditCard"));
                    location = Field("okUrl");
                }
            }
            http.HttpContext.Response.Headers.Location = location;
            return Results.StatusCode(StatusCodes.Status303SeeOther);
        });
        return app;
    }

    private string Sign(string text) => Convert.ToBase64String(HMACSHA512.HashData(
        Encoding.UTF8.GetBytes(_merchant["SecretKey"] ?? string.Empty), Encoding.UTF8.GetBytes(text)));

    private bool IsMerchant(string? merchantSafeId, string? terminalSafeId) =>
        merchantSafeId == _merchant["MerchantSafeId"] && terminalSafeId == _merchant["TerminalSafeId"];

    private JsonObject Process(JsonNode req)
    {
        if (!IsMerchant((string?)req["Terminal"]?["MerchantSafeId"], (string?)req["Terminal"]?["TerminalSafeId"]))
        {
            return Reply("03");
        }

        var txnCode = (string?)req["TxnCode"];
        var cardNumber = (string?)req["Card"]?["CardNumber"];
        var transaction = req["Transaction"];
        var amount = transaction is null ? 0m : decimal.Parse((string)transaction["Amount"]!, CultureInfo.InvariantCulture);
        var order = _orders.GetValueOrDefault((string?)req["Order"]?["OrderId"] ?? string.Empty);

        switch (txnCode)
        {
            case "1000" or "1004":
            {
                if (CardError(cardNumber, (string?)req["Card"]?["ExpireDate"]) is { } error)
                {
                    return Reply(error);
                }
                var orderId = Guid.NewGuid().ToString("N");
                Record(orderId, txnCode, amount, (int)transaction!["CurrencyCode"]!, cardNumber);
                var reply = Reply("00");
                reply["OrderModel"] = new JsonObject { ["OrderId"] = orderId };
                return reply;
            }
            case "1002" when req["Card"] is not null:
            {
                if (!Luhn(cardNumber))
                {
                    return Reply("14");
                }
                var captured = _orders.Values.Where(o => o.CardNumber == cardNumber).Sum(o => o.Sum("1000") + o.Sum("1005"));
                var reply = Reply("00");
                reply["Reward"] = new JsonObject
                {
                    ["CcbBalanceRewardAmount"] = captured / 100,
                    ["CcbRewardDesc"] = "Card reward points",
                };
                return reply;
            }
            case "1002" when transaction is not null:
                return order is null ? Reply("25")
                    : order.Has("1003") ? Reply("12")
                    : order.Sum("1002") + amount > order.Sum("1000") + order.Sum("1005") ? Reply("13")
                    : order.Add("1002", amount);
            case "1010":
            {
                if (order is null)
                {
                    return Reply("25");
                }
                var reply = Reply("00");
                reply["TxnDetailList"] = new JsonArray(order.Txns
                    .Select(t => (JsonNode)new JsonObject { ["TxnCode"] = t.TxnCode, ["HostResponseCode"] = "00" }).ToArray());
                return reply;
            }
            case "1005":
                return order is null ? Reply("25")
                    : !order.Has("1004") || order.Has("1005") ? Reply("12")
                    : amount > order.Sum("1004") ? Reply("13")
                    : order.Add("1005", amount);
            case "1003":
                return order is null ? Reply("25") : order.Has("1003") ? Reply("12") : order.Add("1003", 0m);
            default:
                return Reply("12");
        }
    }

    private void Record(string orderId, string txnCode, decimal amount, int currencyCode, string? cardNumber)
    {
        _orders[orderId] = new Order(cardNumber, currencyCode);
        _orders[orderId].Add(txnCode, amount);
    }

    /// <summary>
    /// 14 for a card number that fails the Luhn check, 54 for an expiry (two-digit month, then a
    /// two- or four-digit year) before the current month, else null.
    /// </summary>
    private static string? CardError(string? cardNumber, string? expireDate)
    {
        if (!Luhn(cardNumber))
        {
            return "14";
        }
        var now = DateTime.Now;
        return expireDate is { Length: >= 4 } && int.TryParse(expireDate[..2], out var month) &&
               int.TryParse(expireDate[2..], out var year) &&
               (year < 100 ? year + 2000 : year) * 12 + month >= now.Year * 12 + now.Month
            ? null
            : "54";
    }

    private static bool Luhn(string? number) =>
        number is { Length: > 1 } && number.All(char.IsAsciiDigit) &&
        number.Reverse().Select((c, i) => (c - '0') * (i % 2 + 1)).Sum(d => d > 9 ? d - 9 : d) % 10 == 0;

    private static JsonObject Reply(string code) => new()
    {
        ["HostResponseCode"] = code,
        ["HostMessage"] = Messages[code],
        ["Success"] = code == "00",
    };

    /// <summary>
    /// An order: its card, currency and approved transactions (txnCode and amount).
    /// </summary>
    private sealed class Order(string? cardNumber, int currencyCode)
    {
        public string? CardNumber { get; } = cardNumber;

        public int CurrencyCode { get; } = currencyCode;

        public List<(string TxnCode, decimal Amount)> Txns { get; } = [];

        public decimal Sum(string txnCode) => Txns.Where(t => t.TxnCode == txnCode).Sum(t => t.Amount);

        public bool Has(string txnCode) => Txns.Any(t => t.TxnCode == txnCode);

        public JsonObject Add(string txnCode, decimal amount)
        {
            Txns.Add((txnCode, amount));
            return Reply("00");
        }
    }
}
