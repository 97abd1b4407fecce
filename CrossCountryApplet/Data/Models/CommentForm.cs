/*
 * Comment payload: the author's OpenId, the target post as a string, the text, a creation time
 * kept as a string, and a list of CommentUser entries with avatar and display name.
 */
using System.Collections.Generic;

namespace CrossCountryApplet.Data.Models
{
    public class CommentData
    {
        public string OpenId { get; set; }
        /// <summary>
        /// Post reference held as a string, whereas the post model keys posts by the int
        /// DY_dynamicId.
        /// </summary>
        public string Dynamic { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// 评论时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 评论用户
        /// </summary>
        public List<CommentUser> user { get; set; }
    }
    /// <summary>
    /// 评论用户
    /// </summary>
    public class CommentUser
    {
        /// <summary>
        /// openId
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string image { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string name { get; set; }
    }
}
