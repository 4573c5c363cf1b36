/*
 * Categorizes operation outcomes, with Other as the zero default value.
 */
using System.Collections.Concurrent;

namespace LayersAppV3.Core.Exceptions
{
    public enum ResultCode
    {
        Other,
        ServiceObjectNotFound,
        NoInternet,
        Unauthorized,
        ValuesMissing,
        Failed,
        Unknown
    }
}
