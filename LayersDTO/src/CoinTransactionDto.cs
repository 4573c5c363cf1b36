/*
 * Coin movement record: user, layer, optional discount id, template id as a string, Amount,
 * TransactionStatus (Failed, Success or Pending), ResultTotal and timestamps.
 */
using System;

namespace LayersDTO;

public class CoinTransactionDto
{
    public Guid Id { get; set; }
    public string UserId { get; set; }
    public Guid? DiscountId { get; set; }
    public string TemplateId { get; set; }
    public string LayerId { get; set; }
    public int Amount { get; set; }
    public TransactionStatus Status { get; set; }
    public int ResultTotal { get; set; }
    public DateTime Created { get; set; }
    public DateTime Updated { get; set; }
}
