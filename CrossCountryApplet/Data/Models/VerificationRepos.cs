/*
 * Result shape for a content-safety check: a string code and message text.
 */
namespace CrossCountryApplet.Data.Models
{
   public class VerificationRepos
    {
        /// <summary>
        /// 内容安全检测处理状态
        /// </summary>
        public string code { get; set; }
        public string msg { get; set; }
    }
}
