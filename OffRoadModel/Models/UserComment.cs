using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace OffRoadModel.Models {
    /// <summary>
    /// 评论板
    /// </summary>
    [Table("usercomment")]
    public class UserComment {

        /// <summary>
        /// id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// openid
        /// </summary>
        public string OpenId { get; set; }


        /// <summary>
        /// 动态
        /// </summary>
        public string Dynamic { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }



    }
}
