/*
 * Plain holder for a text-message send result; every field, including the status code, is kept as
 * a string.
 */
namespace CrossCountryApplet.Data.Models
{
   public class SMS
    {
        /// <summary>
        /// 消息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 　请求唯一标识
        /// </summary>
        public string RequestId { get; set; }
        /// <summary>
        /// 这次短信的ID
        /// </summary>
        public string BizId { get; set; }
        /// <summary>
        /// 状态码
        /// </summary>
        public string Code { get; set; }
    }
}
