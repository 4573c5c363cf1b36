/*
 * Email and name of a user, for export.
 */
namespace LayersDTO;

public class ExportUser
{
    public string Email { get; set; }
    public string Name { get; set; }
}
