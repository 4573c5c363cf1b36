/*
 * User id, code, password and license agreement text sent together in one request.
 */
namespace LayersDTO;

public class ConfirmAccount
{
    public string UserId { get; set; }
    public string Code { get; set; }
    public string Password { get; set; }
    public string LicenseAgreement { get; set; }
}
