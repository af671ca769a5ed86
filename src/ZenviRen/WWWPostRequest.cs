/*
 * Describes a POST request: target path, body and headers, with the response body and status code
 * as reply fields.
 */
using System.Collections.Generic;
using Melvezo;

namespace ZenviRen
{
    public class WWWPostRequest : RequestBase
    {
        public string WebPath;
        public string Data;
        public Dictionary<string, string> Headers;

        [Reply]
        public string Output;
        [Reply]
        public int StatusCode;
    }
}
