using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Helpers
{
    /// <summary>
    /// A plain GET helper that returns the body or a fixed marker string.
    /// </summary>
    public static class SimpleWebRequest
    {
        /// <summary>
        /// Performs an HTTP GET request
        /// </summary>
        /// <param name="strUrl">The URL to request</param>
        /// <returns>Returns the response as a string</returns>
        public static async Task<string> FnHttpRequest(string strUrl)
        {
            HttpClient httpclient = new HttpClient();
            // Return the content if successful; otherwise, return "Exception"
            string strResult;
            try
            {
                strResult = await httpclient.GetStringAsync(new Uri(strUrl));
            }
            catch
            {
                // Any failure, including a malformed URL, produces the literal "Exception", so
                // callers must check for that string rather than catch.
                strResult = "Exception";
            }
            finally
            {
                httpclient.Dispose();
            }

            return strResult;
        }
    }
}
