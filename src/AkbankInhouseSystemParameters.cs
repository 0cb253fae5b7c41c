/*
 * Holds per-merchant settings for the gateway: the merchant and terminal ids and the secret key
 * vary by merchant, while Host, ThreeDSecureUrl and Version carry defaults marked not editable.
 */
using Telbeto.PaymentSystem.Sdk;

namespace Telbeto.PaymentSystem.Akbank
{
    public class AkbankInhouseSystemParameters : SystemParametersBase
    {
        [SystemParameter]
        public string? MerchantSafeId { get; set; }

        [SystemParameter]
        public string? TerminalSafeId { get; set; }

        /// <summary>
        /// The key behind every HMAC signature, marked sensitive.
        /// </summary>
        [SystemParameter(Sensetive = true)]
        public string? SecretKey { get; set; }

        [SystemParameter(Editable = false)]
        public string Host { get; set; } =
            "https://api.akbank.com/api/v1/payment/virtualpos/transaction/process";

        [SystemParameter(Editable = false)]
        public string ThreeDSecureUrl { get; set; } =
            "https://virtualpospaymentgatewaypre.akbank.com/securepay";

        [SystemParameter(Editable = false)]
        public string Version { get; set; } = "1.00";
    }
}
