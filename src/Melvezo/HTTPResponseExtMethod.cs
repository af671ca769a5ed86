/*
 * Null-tolerant helpers on BestHTTP responses that read the Last-Modified and Content-Length
 * headers and check the status code, returning a fixed fallback instead of throwing. A small
 * setter for a request's cache flag is included.
 */
using System;
using BestHTTP;
using JetBrains.Annotations;

namespace Melvezo
{
    public static class HTTPResponseExtMethod
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime GetLastModified([CanBeNull] this HTTPResponse response)
        {
            // DateTime.MinValue is the "unknown" result for a null response, a missing header or a
            // date that can't be parsed.
            if (response == null)
                return DateTime.MinValue;

            var date = response.GetFirstHeaderValue("last-modified");
            if (date == null)
                return DateTime.MinValue;

            // Parsing uses the current culture; the result is converted to UTC before it is
            // returned.
            if (!DateTime.TryParse(date, out DateTime dateTime))
                return DateTime.MinValue;

            return dateTime.ToUniversalTime();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int GetContentLength([CanBeNull] this HTTPResponse response)
        {
            if (response == null)
                return -1;

            var contentLengthHeader = response.GetFirstHeaderValue("content-length");
            // -1 is given to ToInt as its fallback, which matches the null-response result.
            return contentLengthHeader.ToInt(-1);
        }

        public static bool StatusCodeOK([CanBeNull] this HTTPResponse response)
        {
            if (response == null)
                return false;

            var statusCode = response.StatusCode;
            // A 304 Not Modified response also counts as OK.
            return (statusCode == 200 || statusCode == 304);
        }

        public static void SetDisableCache(this HTTPRequest request, bool value)
        {
            request.DisableCache = value;
        }
    }
}
