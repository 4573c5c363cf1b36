/*
 * Service error holding a code and text; serialized by property name as error and
 * error_description.
 */
namespace LayersDTO
{
    public class ProcessServiceError
    {
        public ServiceErrorCode error { get; set; }

        public string error_description { get; set; }
    }
}
