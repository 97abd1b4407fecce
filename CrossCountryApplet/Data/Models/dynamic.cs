using System.Collections.Generic;

namespace CrossCountryApplet.Data.Models
{
    /// <summary>
    /// 动态模型
    /// </summary>
    public class dynamic
    {
        /// <summary>
        /// 动态标致
        /// </summary>
        public int DY_dynamicId { get; set; }
        /// <summary>
        /// 投票数量
        /// </summary>
        public int DY_Votes { get; set; }
        /// <summary>
        /// 评论数量
        /// </summary>
        public int DY_CommentCount { get; set; }
        /// <summary>
        /// 文章内容
        /// </summary>
        public string DY_Content { get; set; }
        /// <summary>
        /// 图片
        /// </summary>
        public string DY_Image { get; set; }
        /// <summary>
        /// 图片数组
        /// </summary>
        public List<string> DY_Images { get; set; }
        /// <summary>
        /// 用户
        /// </summary>
        public string DY_OpenId { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string DY_CreateTime { get; set; }

        /// <summary>
        /// 动态类型
        /// </summary>
        public int DY_num { get; set; }

        /// <summary>
        /// 转发量
        /// </summary>
        public int DY_ForwardingNumber { get; set; }

        /// <summary>
        /// 排名
        /// </summary>
        public int DY_Ranking { get; set; }

    }


}
