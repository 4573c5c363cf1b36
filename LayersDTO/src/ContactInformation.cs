/*
 * Ways to reach someone: phone number, WhatsApp, email and website, all kept as strings.
 */
namespace LayersDTO;

public class ContactInformation
{
    #region Public Properties

    public string PhoneNumber { get; set; }
    public string Whatsapp { get; set; }
    public string Email { get; set; }
    public string Website { get; set; }

    #endregion
}
