/*
 * The platform's answer to a token request or a content check.
 */
namespace CrossCountryApplet.ViewModels
{
    public class ISSafetyDetection
    {
        public string access_token { get; set; }
        public string errcode { get; set; }
        public string errmsg { get; set; }
    }
}
