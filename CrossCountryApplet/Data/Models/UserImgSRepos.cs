/*
 * Response shape pairing a string code with a list of image URL strings, null unless set.
 */
using System.Collections.Generic;

namespace CrossCountryApplet.Data.Models
{
   public class UserImgSRepos
    {
        /// <summary>
        /// 图片集合成功标致
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 图片集合
        /// </summary>
        public List<string> UserImgUrl { get; set; }
    }
}
