// Stand-in for BestHTTP's HTTPResponse: the status, reason phrase and body of a finished request.
using System.Text;

namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        readonly byte[] data;

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public string DataAsText { get { return data == null ? null : Encoding.UTF8.GetString(data); } }

        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            this.data = data;
        }
    }
}
