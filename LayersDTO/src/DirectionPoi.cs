/*
 * A point with an id, latitude, longitude and an integer Angle.
 */
namespace LayersDTO;

public class DirectionPoi
{
    #region Properties

    public string Id { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public int Angle { get; set; }

    #endregion
}
