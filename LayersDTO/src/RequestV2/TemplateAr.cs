/*
 * AR template entry: the AR object, a Chance, a per-level maximum and found flag, an init flag,
 * and a button text with a BottomAction.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using LayersDTO.Request;

namespace LayersDTO.RequestV2;

public class TemplateAr
{
    #region Properties

    public Guid Id { get; set; }
    /// <summary>
    /// [ForeignKey] ties this reference to the nullable ArId, so a template may have no object.
    /// </summary>
    [ForeignKey("ArId")]
    public ArObject ArObject { get; set; }
    public Guid? ArId { get; set; }
    public int Chance { get; set; }
    public int MaxInLevel { get; set; }
    public bool HasFoundInLevel { get; set; }
    public bool IsInitObject { get; set; }
    public string ButtonText { get; set; }
    public BottomAction Action { get; set; }
    [Obsolete("Try to use the one from the record, when possible")]
    public int LastHasFoundChance { get; set; }

    #endregion
}
