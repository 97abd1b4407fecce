/*
 * The platform's answer to a mini-program login code, with the result code and whether the user
 * is already registered.
 */
namespace CrossCountryApplet.ViewModels
{
    public class IsWxOpenid
    {
        public string openid { get; set; }
        public string code { get; set; }
        public string LogonStatus { get; set; }
    }
}
