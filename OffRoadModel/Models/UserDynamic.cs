/*
 * Two shapes of a user post: UserDynamic maps the userdynamic table, and _UserDynamic repeats its
 * fields and adds an image list, a vote count and a ranking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace OffRoadModel.Models {
    /// <summary>
    /// 用户动态
    /// </summary>
    [Table("userdynamic")]
    public class UserDynamic {
        public int id { get; set; }
        public string OpenId { get; set; }
        public string Image { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// 转发次数
        /// </summary>
        public int ForwardingNumber { get; set; } = 0;

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// Carries no Table attribute and has no DbSet in OffRoadModelContext, so Images, Votes and
    /// Ranking are not columns of that context.
    /// </summary>
    public class _UserDynamic {
        public int id { get; set; }
        public string OpenId { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// 图片集合
        /// </summary>
        public List<string> Images { get; set; }
        public string Content { get; set; }

        public DateTime CreateTime { get; set; }


        /// <summary>
        /// 转发次数
        /// </summary>
        public int ForwardingNumber { get; set; } = 0;

        public int Votes { get; set; }

        public int Ranking { get; set; }

    }
}
