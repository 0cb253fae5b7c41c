/*
 * Example host: does the host's part and no more. It registers the plug-in, resolves it by its
 * definition's key, sets the merchant's parameters from a JSON file, runs one operation on the
 * request read from standard input and prints the result as indented JSON.
 * Usage: dotnet run --project example -- OPERATION PARAMETERS.json < REQUEST.json
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Telbeto.PaymentSystem.Akbank;
using Telbeto.PaymentSystem.Sdk;
using Telbeto.PaymentSystem.Sdk.Module;
using Telbeto.PaymentSystem.Sdk.Types.Order;
using Telbeto.PaymentSystem.Sdk.Types.OrderCheck;
using Telbeto.PaymentSystem.Sdk.Types.Provision;
using Telbeto.PaymentSystem.Sdk.Types.ReversePayment;
using Telbeto.PaymentSystem.Sdk.Types.Reward;

const string Operations = "attributes, pay, 3d, commit, refund, void, reward, inquiry";
if (args.Length < 2)
{
    Console.Error.WriteLine($"Usage: OPERATION PARAMETERS.json < REQUEST.json; OPERATION is one of {Operations}");
    return 1;
}

var json = new JsonSerializerOptions { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };
T Read<T>() => JsonSerializer.Deserialize<T>(Console.In.ReadToEnd(), json)!;

using var provider = new ServiceCollection().AddAkbankInhouseSystem().BuildServiceProvider();
using var scope = provider.CreateScope();
var system = scope.ServiceProvider.GetRequiredKeyedService<SystemBase>(SystemBase.GetDefinition<AkbankInhouseSystem>().Key);
system.SetSystemParameters(JsonSerializer.Deserialize<AkbankInhouseSystemParameters>(File.ReadAllText(args[1]))!);

var attributes = system.Attributes;
object? result = args[0] switch
{
    "attributes" => new
    {
        attributes.DirectPayment,
        attributes.SecurePayment,
        attributes.RewardQuery,
        attributes.TransactionStatusQuery,
        ParametersTypeDefinition = attributes.ParametersTypeDefinition?.FullName,
    },
    "pay" => await ((ICardPaymentModule)system).PayAsync(Read<OrderRequest>()),
    "3d" => await ((I3dSecureCardModule)system).Create3dPaymentAsync(Read<OrderRequest>()),
    "commit" => await ((ICardPaymentModule)system).ProvisionCommitAsync(Read<ProvisionCommitModel>()),
    "refund" => await ((IReversePaymentModule)system).RefundAsync(Read<RefundRequest>()),
    "void" => await ((IReversePaymentModule)system).VoidAsync(Read<VoidRequest>()),
    "reward" => await ((IRewardModule)system).RewardQueryAsync(Read<RewardQuery>()),
    "inquiry" => await ((ITransactionInquiryModule)system).InquiryOrderAsync(Read<OrderStatusQuery>()),
    _ => null,
};
if (result is null)
{
    Console.Error.WriteLine($"Unknown operation '{args[0]}'; use one of {Operations}");
    return 1;
}

Console.WriteLine(JsonSerializer.Serialize(result, json));
return 0;
