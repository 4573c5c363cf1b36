/*
 * Plain postal address with street name, zip code and residence, all kept as strings.
 */
namespace LayersDTO;

public class Address
{
    #region Properties

    public string StreetName { get; set; }
    public string ZipCode { get; set; }
    public string Residence { get; set; }

    #endregion
}
