/*
 * Update request for a web view template in which only Id is required. Validate demands that Name
 * or Url be sent. A given Url must be an absolute http or https address that answers a HEAD
 * request with 200 OK, and IsReachableUrl tests this through ResolvePublicAddress and
 * IsPublicAddress, following redirects hop by hop. Validation therefore performs blocking network
 * I/O.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Sockets;

namespace LayersDTO.Templating.Api
{
    public class PutApiWebViewTemplate : IApiTemplate, IValidatableObject
    {
        [Required]
        public string Id { get; set; }
        public string PoiId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }

        public TemplateId Type { get; } = TemplateId.WebViewTemplateId;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // For example, Name "Home" with a null Url passes this check; when both are empty this
            // error is yielded and validation then stops at the next line.
            if (string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Url))
            {
                yield return new ValidationResult("Any of these fields must be sent to change anything.", new[] { "Name", "Url" });
            }

            // A null or empty Url means the URL is left unchanged, so no URL checks apply.
            if (string.IsNullOrEmpty(Url)) yield break;

            Uri uriResult;
                        
            // A malformed or non-http URL yields one error and stops before any request is made;
            // IsReachableUrl relies on this, because new Uri would throw.
            if (!Uri.TryCreate(Url, UriKind.Absolute, out uriResult) || (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps))
            {
                yield return new ValidationResult("Url must be a valid HTTP url", new[] { "Url" });
                yield break;
            }

            if (!IsReachableUrl())
            {
                yield return new ValidationResult("Url is not reachable", new[] { "Url" });
            }
        }

        private bool IsReachableUrl()
        {
            var uri = new Uri(Url);
            var redirects = 0;
            try
            {
                while (true)
                {
                    // Each hop is resolved again, since a redirect can lead to a different host.
                    var address = ResolvePublicAddress(uri);
                    if (address == null) return false;
                    // The request is sent to the checked IP address itself, so the address tested
                    // is the address contacted; an IPv6 address needs brackets as a URI host.
                    var target = new UriBuilder(uri)
                    {
                        Host = address.AddressFamily == AddressFamily.InterNetworkV6 ? "[" + address + "]" : address.ToString()
                    }.Uri;
                    var request = (HttpWebRequest)WebRequest.Create(target);
                    // The Host header carries the original name (IDN in punycode form, plus any
                    // non-default port) so the server sees the host that was given; for IP-literal
                    // hosts the authority is used as is.
                    request.Host = uri.HostNameType == UriHostNameType.Dns ? uri.IdnHost + (uri.IsDefaultPort ? "" : ":" + uri.Port) : uri.Authority;
                    // 15000 ms is 15 seconds per hop; a timeout raises WebException and counts as
                    // unreachable.
                    request.Timeout = 15000;
                    request.Method = "HEAD";
                    // Redirects are followed by the loop below so that each target is resolved and
                    // checked before it is contacted.
                    request.AllowAutoRedirect = false;
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        var status = (int)response.StatusCode;
                        var location = response.Headers[HttpResponseHeader.Location];
                        if (status >= 300 && status < 400 && location != null)
                        {
                            // The counter is incremented before the comparison, so the hop that
                            // would exceed MaximumAutomaticRedirections fails.
                            if (++redirects > request.MaximumAutomaticRedirections) return false;
                            Uri next;
                            if (!Uri.TryCreate(uri, location, out next) ||
                                (next.Scheme != Uri.UriSchemeHttp && next.Scheme != Uri.UriSchemeHttps))
                            {
                                return false;
                            }
                            uri = next;
                            continue;
                        }

                        // Only 200 counts as reachable; a 3xx without a Location header or a 204
                        // returns false.
                        return response.StatusCode == HttpStatusCode.OK;
                    }
                }
            }
            catch (WebException)
            {
                // Error statuses and connection failures surface as WebException from GetResponse
                // and mean unreachable.
                return false;
            }
        }

        /// <summary>
        /// Returns the first resolved address, or null when the name cannot be resolved, resolves
        /// to nothing, or any resolved address is not public. A name that mixes public and private
        /// addresses is therefore refused.
        /// </summary>
        private static IPAddress ResolvePublicAddress(Uri uri)
        {
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(uri.DnsSafeHost);
            }
            catch (SocketException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }

            if (addresses.Length == 0) return null;
            foreach (var address in addresses)
            {
                if (!IsPublicAddress(address)) return null;
            }

            return addresses[0];
        }

        private static bool IsPublicAddress(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
            if (IPAddress.IsLoopback(address) || address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any)) return false;
            var b = address.GetAddressBytes();
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                // (b[0] & 0xfe) == 0xfc matches the fc00::/7 unique local range.
                return !(address.IsIPv6LinkLocal || address.IsIPv6SiteLocal || (b[0] & 0xfe) == 0xfc);
            }

            return !(b[0] == 0 || b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] <= 31) ||
                     (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254) ||
                     (b[0] == 100 && b[1] >= 64 && b[1] <= 127));
        }
    }

}
