/*
 * Pairs an AuthMobile block with a SyncDateTime value in one request.
 */
using Newtonsoft.Json;

namespace LayersDTO;

public class GetPersonalPoi
{
    #region Properties

    public AuthMobile AuthMobile { get; set; }


    public System.DateTime SyncDateTime { get; set; }

    #endregion
}
