/*
 * Email and password pair, both kept as plain strings.
 */
namespace LayersDTO;

public class GetToken
{

    #region Properties

    public string Email { get; set; }

    public string Password { get; set; }

    #endregion
}
