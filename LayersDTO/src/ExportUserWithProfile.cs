/*
 * Adds a profile name to the exported email and name.
 */
namespace LayersDTO;

public class ExportUserWithProfile : ExportUser
{
    public string ProfileName { get; set; }
}
