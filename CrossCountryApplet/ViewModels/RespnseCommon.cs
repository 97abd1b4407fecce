/*
 * A text-message send: the code it carried and the gateway's answer.
 */
namespace CrossCountryApplet.ViewModels
{
    public class RespnseCommon
    {
        public string Code { get; set; }
        public Aliyun.Acs.Core.CommonResponse Common { get; set; }
    }
}
