/*
 * Order reference sent by provision commit, refund, void and inquiry.
 */
namespace Telbeto.PaymentSystem.Akbank.Model;

public class AkbankOrderModel
{
    public string? OrderId { get; set; }
}
