using System;

namespace LayersAppV3.Core.Exceptions
{
    /// <summary>
    /// A failure the user is told about: Title and Message are the texts of the dialog (no message
    /// given: an empty one, not the default exception text).
    /// </summary>
    public class LogicException : Exception
    {
        public string Title { get; }

        public ResultCode ResultCode { get; }

        public LogicException()
        {
        }

        public LogicException(string message) : base(message)
        {
        }

        public LogicException(string title, string message, Exception innerException = null, ResultCode resultCode = ResultCode.Other)
            : base(message ?? string.Empty, innerException)
        {
            Title = title;
            ResultCode = resultCode;
        }
    }
}
