/*
 * Campaign block of a payment reply, parsed but not read when results are mapped.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankCampaignResponseModel
{
    public int AdditionalInstallCount { get; set; }

    public string? DeferingDate { get; set; }

    public int DeferingMonth { get; set; }
}
