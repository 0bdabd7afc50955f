/*
 * Holds the status code, error text and raw body bytes of an HTTP reply, and GetResponse decodes
 * the body as UTF-8.
 */
using System;
using System.Text;

namespace UnityEngineCommon
{
    public class HttpResponse
    {
        private int statusCode;
        private byte[] responseBytes;
        private String error;
        public HttpResponse()
        {

        }
        public HttpResponse(byte[] content)
        {
            this.responseBytes = content;
        }

        public int StatusCode
        {
            get { return statusCode; }
            set { this.statusCode = value; }
        }
        public string Error
        {
            get { return error; }
            set { this.error = value; }
        }

        public String GetResponse()
        {
            // A response built with the parameterless constructor has no bytes, so this returns
            // null rather than an empty string.
            if (this.responseBytes == null)
                return null;
            return Encoding.UTF8.GetString(responseBytes);
        }
    }
}
