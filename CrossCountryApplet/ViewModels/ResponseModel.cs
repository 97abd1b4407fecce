/*
 * Reply of every CrossCountryController action: a status code, a message, the result and a
 * request id (the caller's OpenId, or a signed token).
 */
namespace CrossCountryApplet.ViewModels
{
    public class ResponseModel<T>
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public T Result { get; set; }
        public string RequestId { get; set; }
    }
}
