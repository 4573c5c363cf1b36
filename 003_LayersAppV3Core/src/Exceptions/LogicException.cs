using System;

namespace LayersAppV3.Core.Exceptions
{
    /// <summary>
    /// A failure the user is told about: Title and Message are the texts of the dialog.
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
            : base(message, innerException)
        {
            Title = title;
            ResultCode = resultCode;
        }
    }
}
