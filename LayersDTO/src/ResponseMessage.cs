namespace LayersDTO
{
    /// <summary>
    /// Generic envelope for a successful reply. StatusCode defaults to Ok.
    /// </summary>
    public class ResponseMessage<T> : IResponseMessage<T> where T : class
    {
        public ResponseMessage()
        {
        }

        /// <summary>
        /// stores result of Layer Query
        /// </summary>
        private ResponseMessage<System.Collections.Generic.IEnumerable<Layer>> result;

        /// <summary>
        /// initializes new result to query
        /// </summary>
        /// <param name="result">result from query</param>
        public ResponseMessage(ResponseMessage<System.Collections.Generic.IEnumerable<Layer>> result)
        {
            this.result = result;
            if (result != null)
            {
                Result = result.Result as T;
                Title = result.Title;
                Message = result.Message;
                StatusCode = result.StatusCode;
            }
        }

        /// <summary>
        /// Optional arguments leave Title and Message null.
        /// </summary>
        public ResponseMessage(T mainItem, string title = null, string message = null, CustomStatusCode statusCode = CustomStatusCode.Ok)
        {
            Result = mainItem;
            Title = title;
            Message = message;
            StatusCode = statusCode;
        }

        /// <summary>
        /// Title of the Messagebox
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Body text of the Message Box
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// items linked to the Reesponse Messge
        /// </summary>
        public T Result { get; set; }

        /// <summary>
        /// Resultcode 
        /// </summary>
        public CustomStatusCode StatusCode { get; set; }


        /// <summary>
        /// Returns the same object as Result.
        /// </summary>
        public T GetResult()
        {
            return Result;
        }
    }


    /// <summary>
    /// Error envelope. StatusCode defaults to Failed, so a bare instance already signals failure.
    /// </summary>
    public class BadResponseMessage : IBadResponseMessage
    {
        /// <summary>
        /// Title of the Messagebox
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Body text of the Message Box
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Resultcode 
        /// </summary>
        public CustomStatusCode StatusCode { get; set; }

        public BadResponseMessage(string title = null, string message = null, CustomStatusCode statusCode = CustomStatusCode.Failed)
        {
            Title = title;
            Message = message;
            StatusCode = statusCode;
        }


    }

    /// <summary>
    /// Non-generic envelope with text only and no status code.
    /// </summary>
    public class ResponseMessage
    {
        public string Message { get; set; }


        public string Title { get; set; }

        public ResponseMessage(string title = null, string message = null)
        {
            Title = title;
            Message = message;
        }
    }
}
