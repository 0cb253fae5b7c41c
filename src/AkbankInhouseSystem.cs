/*
 * Implements the bank's virtual POS for the payment SDK by turning SDK order, provision, refund,
 * void, reward and inquiry models into the bank's JSON requests and mapping replies back to SDK
 * results. SetSystemParameters must run first, because every method reads ids, endpoints and the
 * secret key from the stored parameters. Server-side calls share one path: build a request with a
 * fresh timestamp and random number, sign its JSON into an auth-hash header, post it through
 * AkbankInhouseSystemClient, then treat a non-success HTTP status as failure and otherwise require
 * host code "00". The 3-D Secure method makes no call and only builds a signed form.
 */
using System.Globalization;
using System.Text.Json;
using Telbeto.PaymentSystem.Akbank.Model;
using Telbeto.PaymentSystem.Sdk;
using Microsoft.Extensions.Logging;
using Telbeto.PaymentSystem.Sdk.Module;
using Telbeto.PaymentSystem.Sdk.Types.OrderCheck;
using Telbeto.PaymentSystem.Sdk.Types.Order;
using Telbeto.PaymentSystem.Sdk.Types.Provision;
using Telbeto.PaymentSystem.Sdk.Types.ReversePayment;
using Telbeto.PaymentSystem.Sdk.Types.Reward;
using Telbeto.PaymentSystem.Sdk.Utility;
using Telbeto.Utility.Misc;
using Telbeto.Utility.Security;
using Telbeto.Utility.Xml;

namespace Telbeto.PaymentSystem.Akbank;

/// <summary>
/// Represents the Akbank Inhouse Payment System.
/// </summary>
[SystemDefinition(
    Id = "2306023d-deac-44a3-b536-d03973976336",
    Key = "akbank-inhouse",
    Name = "Akbank Inhouse"
)]
public class AkbankInhouseSystem : SystemBase, ICardPaymentModule, I3dSecureCardModule,
    ITransactionInquiryModule, IRewardModule, IReversePaymentModule
{
    /// <summary>
    /// Typed HTTP client from the container, used by every server-side operation.
    /// </summary>
    private readonly AkbankInhouseSystemClient _systemClient;
    /// <summary>
    /// Null when no logger factory is given.
    /// </summary>
    private readonly ILogger? _logger;

    /// <summary>
    /// Stays null until SetSystemParameters assigns it, so any operation called before that throws
    /// NullReferenceException on first access.
    /// </summary>
    private AkbankInhouseSystemParameters _parameters = null!;

    /// <summary>
    /// Formats local time from DateTime.Now with milliseconds and no offset; 9 h 5 min 3 s 7 ms
    /// renders as T09:05:03.007 after the date part.
    /// </summary>
    private const string DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fff";

    /// <summary>
    /// Initializes a new instance of the <see cref="AkbankInhouseSystem"/> class.
    /// </summary>
    /// <param name="systemClient">The Akbank Inhouse System Client.</param>
    /// <param name="loggerFactory">The logger factory.</param>
    public AkbankInhouseSystem(AkbankInhouseSystemClient systemClient, ILoggerFactory? loggerFactory)
    {
        _systemClient = systemClient;
        _logger = loggerFactory?.CreateLogger<AkbankInhouseSystem>();
    }

    /// <summary>
    /// Gets the attributes of the Akbank Inhouse system.
    /// </summary>
    public override SystemAttributes Attributes => new()
    {
        DirectPayment = true,
        ParametersTypeDefinition = typeof(AkbankInhouseSystemParameters),
        RewardQuery = true,
        SecurePayment = true,
        TransactionStatusQuery = true
    };

    /// <summary>
    /// Order in which form values are joined for the 3-D Secure hash, so reordering or renaming
    /// entries changes the hash. cardHolderName is sent but not listed, so it never affects the
    /// hash, while subMerchantId and b2bIdentityNumber have no default and add nothing unless
    /// override fields supply them.
    /// </summary>
    private static readonly string[] SecurePaymentHashItems =
    [
        "paymentModel",
        "txnCode",
        "merchantSafeId",
        "terminalSafeId",
        "orderId",
        "lang",
        "amount",
        "ccbRewardAmount",
        "pcbRewardAmount",
        "xcbRewardAmount",
        "currencyCode",
        "installCount",
        "okUrl",
        "failUrl",
        "emailAddress",
        "subMerchantId",
        "creditCard",
        "expiredDate",
        "cvv",
        "randomNumber",
        "requestDateTime",
        "b2bIdentityNumber",
    ];

    /// <summary>
    /// Creates a 3D payment form for the configured Akbank provider.
    /// </summary>
    /// <param name="model">The model of order request.</param>
    /// <returns>Returns the 3D payment result form.</returns>
    public Task<RedirectionPaymentForm> Create3dPaymentAsync(OrderRequest model)
    {
        var form = new FormBuilder(_parameters.ThreeDSecureUrl, HttpMethod.Post.Method);
        
        // Default form values: txnCode is 3000 for Auth charges and 3004 otherwise, installCount
        // falls back to 1 and lang to TR, amount uses invariant culture so 150.50m becomes 150.50
        // with a dot, expiredDate pads the month (7 becomes 07) before the unchanged year, and
        // okUrl and failUrl are the return URL plus success=true or success=false. Reward amounts
        // are fixed at 0.00, and the merchant and terminal ids come from the parameters.
        var inputs = new Dictionary<string, string>()
        {
            { "paymentModel", "3D" },
            { "txnCode", model.ChargeType == OrderChargeType.Auth ? "3000" : "3004" },
            { "merchantSafeId", _parameters.MerchantSafeId! },
            { "terminalSafeId", _parameters.TerminalSafeId! },
            { "orderId", model.OrderId },
            { "lang", model.TwoLetterLanguage ?? "TR" },
            { "amount", model.TotalAmount.ToString(CultureInfo.InvariantCulture) },
            { "ccbRewardAmount", "0.00" },
            { "pcbRewardAmount", "0.00" },
            { "xcbRewardAmount", "0.00" },
            { "currencyCode", model.Currency.Number.ToString() },
            { "installCount", model.Installment.GetValueOrDefault(1).ToString() },
            { "okUrl", model.ReturnURL.AddQuery("success", "true").ToString() },
            { "failUrl", model.ReturnURL.AddQuery("success", "false").ToString() },
            { "emailAddress", model.Email! },
            { "cardHolderName", model.CreditCard.CardHolderName! },
            { "creditCard", model.CreditCard.CardNumber! },
            { "expiredDate", $"{model.CreditCard.ExpireMonth.ToString().PadLeft(2, '0')}{model.CreditCard.ExpireYear}" },
            { "cvv", model.CreditCard.Cvv! },
            { "randomNumber", RandomString.MakeUrlFriendly(RandomString.Create(32)) },
            { "requestDateTime", DateTime.Now.ToString(DATETIME_FORMAT) },
        };
        
        // Overrides run after the defaults, so they replace same-named entries or add new keys;
        // values are stored through ToString(), and any listed hash key they touch changes the
        // hash computed next.
        if(model.OverrideFields != null)
        {
            foreach (var item in model.OverrideFields)
            {
                if (inputs.ContainsKey(item.Key))
                {
                    inputs[item.Key] = item.Value.ToString()!;
                }
                else
                {
                    inputs.Add(item.Key, item.Value.ToString()!);
                }
            }
        }

        // Joins values in SecurePaymentHashItems order with no separator, and a listed key missing
        // from inputs contributes an empty string; with no subMerchantId, the emailAddress value
        // is followed directly by the card number.
        var hashInput = string.Concat(SecurePaymentHashItems.Select(key => inputs.TryGetValue(key, out var v) ? v : string.Empty));
        
        // Signs with the merchant secret key and base64-encodes the HMAC-SHA512 digest.
        var hash = Hash.HMACSHA512(hashInput, _parameters.SecretKey)
          .ToBase64();

        // Added only after hashing, so the hash is never part of its own input; Dictionary.Add
        // throws ArgumentException if an override already supplied a hash key.
        inputs.Add("hash", hash);
        form.AddInputs(inputs);

        // Completes synchronously and reports Success, since no network call is made here.
        return Task.FromResult(new RedirectionPaymentForm()
        {
            Content = form.Build(),
            Success = true
        });
    }

    /// <summary>
    /// Produces the auth-hash header for server-side calls: the request object is serialized with
    /// JsonSerializerOptions.Default, signed with HMAC-SHA512 under the secret key and
    /// base64-encoded.
    /// </summary>
    private Dictionary<string, string> CreateAdditionalHeaders(object req)
    {
        var requestData = JsonSerializer.Serialize(req, JsonSerializerOptions.Default);
        var hash = Hash.HMACSHA512(requestData, _parameters.SecretKey)
            .ToBase64();

        return new Dictionary<string, string>
        {
            { "auth-hash", hash },
        };
    }

    /// <summary>
    /// Processes a payment for the configured Akbank provider.
    /// </summary>
    /// <param name="order">The order to be paid.</param>
    /// <returns>Returns the order response.</returns>
    public async Task<OrderResponse> PayAsync(OrderRequest order)
    {
        // Direct payment: txnCode is 1000 for Auth and 1004 otherwise, reward amounts are fixed at
        // 0.00, MotoInd is 0 and installment falls back to 1; card and amount fields are formatted
        // as in the 3-D Secure form.
        var req = new AkbankPaymentRequest()
        {
            Version = _parameters.Version,
            TxnCode = order.ChargeType == OrderChargeType.Auth ? "1000" : "1004",
            RequestDateTime = DateTime.Now.ToString(DATETIME_FORMAT),
            RandomNumber = RandomString.MakeUrlFriendly(RandomString.Create(32)),
            Terminal = new AkbankTerminalModel
            {
                MerchantSafeId = _parameters.MerchantSafeId,
                TerminalSafeId = _parameters.TerminalSafeId,
            },
            Card = new AkbankCardModel
            {
                CardHolderName = order.CreditCard.CardHolderName,
                CardNumber = order.CreditCard.CardNumber,
                Cvv2 = order.CreditCard.Cvv,
                ExpireDate = $"{order.CreditCard.ExpireMonth.ToString().PadLeft(2, '0')}{order.CreditCard.ExpireYear}",
            },
            Reward = new AkbankRewardModel
            {
                CcbRewardAmount = "0.00",
                PcbRewardAmount = "0.00",
                XcbRewardAmount = "0.00",
            },
            Transaction = new AkbankTransactionModel
            {
                Amount = order.TotalAmount.ToString(CultureInfo.InvariantCulture),
                CurrencyCode = order.Currency.Number,
                MotoInd = 0,
                Installment = order.Installment.GetValueOrDefault(1)
            },
            Customer = new AkbankCustomerModel
            {
                EmailAddress = order.Email,
                IpAddress = order.IP,
            },
        };

        // The header is computed from req as it stands here, so req must not change between
        // signing and sending.
        var response = await _systemClient.ExecuteAsync(_parameters.Host, req, CreateAdditionalHeaders(req));
        
        // A non-success HTTP status yields a failed result whose Error is the raw body. Otherwise
        // Success needs HostResponseCode "00", and Error joins message and code, so message
        // "Declined" with code "05" gives "Declined | 05".
        if (response.IsSuccessStatusCode)
        {
            // ResponseAsDictionary comes from re-serializing the parsed object to XML and
            // flattening it, so it holds only fields AkbankPaymentResponse models, not every key
            // in the raw JSON.
            var responseObj = JsonSerializer.Deserialize<AkbankPaymentResponse>(response.ResponseContent)!;
            
            return new OrderResponse()
            {
                Content = response.ResponseContent,
                ResponseAsDictionary = Xml2Dictionary.Convert(XmlSerialize.Serialize(responseObj)),
                Success = responseObj.HostResponseCode == "00",
                Error = responseObj.HostResponseCode == "00" ? null : responseObj.HostMessage + " | " + responseObj.HostResponseCode
            };
        }
        else
        {
            return new OrderResponse()
            {
                Error = response.ResponseContent,
                Success = false
            };
        }
    }

    /// <summary>
    /// Commits a provision for a payment order.
    /// </summary>
    /// <param name="model">The model for provision commit.</param>
    /// <returns>Returns the provision commit response.</returns>
    public async Task<ProvisionCommitResponse> ProvisionCommitAsync(ProvisionCommitModel model)
    {
        // Provision commit uses txnCode 1005 and names the earlier order by OrderId, with the
        // amount and currency to commit; no card data is sent.
        var req = new AkbankProvisionCommitRequest()
        {
            Version = _parameters.Version,
            TxnCode = "1005",
            RequestDateTime = DateTime.Now.ToString(DATETIME_FORMAT),
            RandomNumber = RandomString.MakeUrlFriendly(RandomString.Create(32)),
            Terminal = new AkbankTerminalModel()
            {
                MerchantSafeId = _parameters.MerchantSafeId,
                TerminalSafeId = _parameters.TerminalSafeId
            },
            Order = new AkbankOrderModel()
            {
                OrderId = model.OrderId,
            },
            Transaction = new AkbankTransactionModel()
            {
                Amount = model.Amount.ToString(CultureInfo.InvariantCulture),
                CurrencyCode = model.Currency.Number,
            },
            Customer = new AkbankCustomerModel
            {
                IpAddress = model.IP
            }
        };

        var response = await _systemClient.ExecuteAsync(_parameters.Host, req, CreateAdditionalHeaders(req));
        
        if (response.IsSuccessStatusCode)
        {
            // The reply is parsed with the payment response shape, and success follows the same
            // "00" rule as PayAsync.
            var responseObj = JsonSerializer.Deserialize<AkbankPaymentResponse>(response.ResponseContent)!;
            
            return new ProvisionCommitResponse()
            {
                Content = response.ResponseContent,
                ResponseAsDictionary = Xml2Dictionary.Convert(XmlSerialize.Serialize(responseObj)),
                Success = responseObj.HostResponseCode == "00",
                Error = responseObj.HostResponseCode == "00" ? null : responseObj.HostMessage + " | " + responseObj.HostResponseCode
            };
        }
        else
        {
            return new ProvisionCommitResponse()
            {
                Error = response.ResponseContent,
                Success = false
            };
        }
    }

    /// <summary>
    /// Processes a refund transaction.
    /// </summary>
    /// <param name="model">The refund request containing the order number and refund amount.</param>
    /// <returns>Returns the refund response.</returns>
    public async Task<RefundResponse> RefundAsync(RefundRequest model)
    {
        // Refund uses txnCode 1002 with order id, amount and currency; the amount string keeps the
        // decimal's scale, so 10m gives 10 and 10.00m gives 10.00.
        var req = new AkbankRefundRequest()
        {
            Version = _parameters.Version,
            TxnCode = "1002",
            RequestDateTime = DateTime.Now.ToString(DATETIME_FORMAT),
            RandomNumber = RandomString.MakeUrlFriendly(RandomString.Create(32)),
            Terminal = new AkbankTerminalModel { MerchantSafeId = _parameters.MerchantSafeId, TerminalSafeId = _parameters.TerminalSafeId },
            Order = new AkbankOrderModel { OrderId = model.OrderId },
            Transaction = new AkbankTransactionModel { Amount = model.Amount.ToString(CultureInfo.InvariantCulture), CurrencyCode = model.Currency.Number },
            Customer = new AkbankCustomerModel { IpAddress = model.IP }
        };

        var response = await _systemClient.ExecuteAsync(_parameters.Host, req, CreateAdditionalHeaders(req));
        
        if (response.IsSuccessStatusCode)
        {
            // Only the base response fields are parsed, which is all the success and error mapping
            // reads.
            var responseObj = JsonSerializer.Deserialize<AkbankResponseBase>(response.ResponseContent)!;

            return new RefundResponse()
            {
                Content = response.ResponseContent,
                ResponseAsDictionary = Xml2Dictionary.Convert(XmlSerialize.Serialize(responseObj)),
                Success = responseObj.HostResponseCode == "00",
                Error = responseObj.HostResponseCode == "00" ? null : responseObj.HostMessage + " | " + responseObj.HostResponseCode
            };
        }
        else
        {
            return new RefundResponse()
            {
                Error = response.ResponseContent,
                Success = false
            };
        }
    }

    /// <summary>
    /// Processes a void transaction.
    /// </summary>
    /// <param name="model">The void request containing the order number of the order to be voided.</param>
    /// <returns>Returns the void response.</returns>
    public async Task<VoidResponse> VoidAsync(VoidRequest model)
    {
        // Void sends txnCode 1003 with only the order id, terminal ids and customer IP; no amount
        // or currency goes with it.
        var req = new AkbankVoidRequest()
        {
            Version = _parameters.Version,
            TxnCode = "1003",
            RequestDateTime = DateTime.Now.ToString(DATETIME_FORMAT),
            RandomNumber = RandomString.MakeUrlFriendly(RandomString.Create(32)),
            Terminal = new AkbankTerminalModel { MerchantSafeId = _parameters.MerchantSafeId, TerminalSafeId = _parameters.TerminalSafeId },
            Order = new AkbankOrderModel { OrderId = model.OrderId },
            Customer = new AkbankCustomerModel { IpAddress = model.IP }
        };

        var response = await _systemClient.ExecuteAsync(_parameters.Host, req, CreateAdditionalHeaders(req));
        
        if (response.IsSuccessStatusCode)
        {
            var responseObj = JsonSerializer.Deserialize<AkbankResponseBase>(response.ResponseContent)!;

            return new VoidResponse()
            {
                Content = response.ResponseContent,
                ResponseAsDictionary = Xml2Dictionary.Convert(XmlSerialize.Serialize(responseObj)),
                Success = responseObj.HostResponseCode == "00",
                Error = responseObj.HostResponseCode == "00" ? null : responseObj.HostMessage + " | " + responseObj.HostResponseCode
            };
        }
        else
        {
            return new VoidResponse()
            {
                Error = response.ResponseContent,
                Success = false
            };
        }
    }

    /// <summary>
    /// Queries reward points for a credit card.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <returns>Returns the point query result.</returns>
    public async Task<RewardQueryResult> RewardQueryAsync(Sdk.Types.Reward.RewardQuery query)
    {
        // Reward query sends card data with a transaction; when the query gives no amount,
        // decimal.One is used, so the amount string is 1.
        var req = new AkbankRewardQueryRequest()
        {
            Version = _parameters.Version,
            TxnCode = "1002",
            RequestDateTime = DateTime.Now.ToString(DATETIME_FORMAT),
            RandomNumber = RandomString.MakeUrlFriendly(RandomString.Create(32)),
            Terminal = new AkbankTerminalModel { MerchantSafeId = _parameters.MerchantSafeId, TerminalSafeId = _parameters.TerminalSafeId },
            Card = new AkbankCardModel
            {
                CardHolderName = query.CreditCard.CardHolderName, CardNumber = query.CreditCard.CardNumber,
                Cvv2 = query.CreditCard.Cvv, ExpireDate = $"{query.CreditCard.ExpireMonth.ToString().PadLeft(2, '0')}{query.CreditCard.ExpireYear}"
            },
            Transaction = new AkbankTransactionModel { Amount = query.Amount.GetValueOrDefault(decimal.One).ToString(CultureInfo.InvariantCulture), CurrencyCode = query.Currency.Number },
            Customer = new AkbankCustomerModel { IpAddress = query.IP }
        };

        var response = await _systemClient.ExecuteAsync(_parameters.Host, req, CreateAdditionalHeaders(req));
        
        if (response.IsSuccessStatusCode)
        {
            var responseObj = JsonSerializer.Deserialize<AkbankRewardResponse>(response.ResponseContent)!;

            // ResultType follows the parsed Success flag; Reward is filled only on success, from
            // the CCB balance and description, and is null otherwise.
            return new RewardQueryResult()
            {
                ResultType = responseObj.Success ? Sdk.Types.Reward.PointQueryResultType.Queried : Sdk.Types.Reward.PointQueryResultType.Error,
                Reward = responseObj.Success ? new()
                {
                    Amount = responseObj.Reward.CcbBalanceRewardAmount,
                    Name = responseObj.Reward.CcbRewardDesc
                } : null
            };
        }
        else
        {
            // A non-success HTTP status maps to the shared RewardQueryResult.Error value, and the
            // body is dropped.
            return Sdk.Types.Reward.RewardQueryResult.Error;
        }
    }

    /// <summary>
    /// Sets the system parameters for the Akbank Inhouse system.
    /// </summary>
    /// <param name="parameters">The parameters to be set.</param>
    public override void SetSystemParameters(SystemParametersBase parameters)
    {
        // Must run before any other method; the cast throws InvalidCastException for another
        // SystemParametersBase type, leaving the previous parameters in place.
        _parameters = (AkbankInhouseSystemParameters)parameters;
    }

    /// <summary>
    /// Queries the status of an order.
    /// </summary>
    /// <param name="query">The order status query.</param>
    /// <returns>Returns the order status result.</returns>
    public async Task<OrderStatusResult> InquiryOrderAsync(OrderStatusQuery query)
    {
        // Status inquiry identifies the order by OrderId only and sends no customer block.
        var req = new AkbankTransactionInquiryRequest()
        {
            Version = _parameters.Version,
            TxnCode = "1010",
            RequestDateTime = DateTime.Now.ToString(DATETIME_FORMAT),
            RandomNumber = RandomString.MakeUrlFriendly(RandomString.Create(32)),
            Terminal = new AkbankTerminalModel { MerchantSafeId = _parameters.MerchantSafeId, TerminalSafeId = _parameters.TerminalSafeId },
            Order = new AkbankOrderModel { OrderId = query.OrderId }
        };

        var response = await _systemClient.ExecuteAsync(_parameters.Host, req, CreateAdditionalHeaders(req));
        
        if (response.IsSuccessStatusCode)
        {
            var responseObj = JsonSerializer.Deserialize<AkbankTransactionResponse>(response.ResponseContent)!;

            // ResultType is Inquired whenever the HTTP call succeeds. Success also needs the
            // reply's Success flag and at least one detail with txnCode 1000 or 1005 and host code
            // "00". A null TxnDetailList makes Any yield null and == true turns it into false, and
            // a list holding only a 1004 entry also gives false.
            return new OrderStatusResult()
            {
                ResultType = ResultType.Inquired,
                Success = responseObj.Success &&
                          responseObj.TxnDetailList?.Any(s => (s.TxnCode is "1000" or "1005") && s.HostResponseCode == "00") == true
            };
        }
        else
        {
            // A non-success HTTP status maps to the shared ErrorOnQuery result.
            return OrderStatusResult.ErrorOnQuery;
        }
    }
}
