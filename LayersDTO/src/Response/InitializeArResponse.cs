/*
 * Returns the same InitialArData shape that the request carries.
 */
using LayersDTO.Request;
using LayersDTO.RequestV2;

namespace LayersDTO.Response;

public class InitializeArResponse
{
    public InitialArData InitialArData { get; set; }
}
