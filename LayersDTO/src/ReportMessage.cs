/*
 * Report about a message: the reporter, the reason, and the layer, company and message context.
 */
using System;

namespace LayersDTO;

public class ReportMessage
{
    public Guid MessageId { get; set; }
    public string ReportedBy { get; set; }
    public string Reason { get; set; }
    public string CompanyName { get; set; }
    public string MessageContent { get; set; }
    public string LayerName { get; set; }
    /// <summary>
    /// Stamped with the local time when the object is built, unless a value is set.
    /// </summary>
    public DateTime DateTimeReport { get; set; } = DateTime.Now;
    public DateTime MessageDateTime { get; set; }
}
