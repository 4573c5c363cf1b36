/*
 * Flat record of one route node: its latitude and longitude, node number and id, province and
 * region, RouteType, an Active flag, and created and updated times.
 */
using System;

namespace LayersDTO;

public class ActiveRouteNode
{
    #region Properties

    public Guid Id { get; set; }
    public DateTime Created { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public DateTime Updated { get; set; }
    public RouteType RouteType { get; set; }
    public string NodeNumber { get; set; }
    public int NodeId { get; set; }
    public string Province { get; set; }
    public string Region { get; set; }
    public bool Active { get; set; }

    #endregion
}
