/*
 * Game record for a layer: a code, a start time, an optional end time and an isActive flag.
 */
using System;

namespace LayersDTO;

public class Game
{
    #region Properties

    public string Id { get; set; }
    public string LayerId { get; set; }
    public string Code { get; set; }
    public DateTime DtStart { get; set; }
    public DateTime? DtEnd { get; set; }
    public bool isActive { get; set; }

    #endregion
}
