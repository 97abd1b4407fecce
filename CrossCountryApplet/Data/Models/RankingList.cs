/*
 * Read model for one ranking entry: a post id with its text and image list, the author's OpenId,
 * name and avatar, a vote total, a has-voted flag, UserComment, and a rank number.
 */
using System.Collections.Generic;

namespace CrossCountryApplet.Data.Models
{
    /// <summary>
    /// 排行榜模型
    /// </summary>
    public class RankingList
    {
        /// <summary>
        /// Id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 动态标致
        /// </summary>
        public int dynamicId { get; set; }
        public string OpenId { get; set; }
        public string Name { get; set; }
        public int Votes { get; set; }
        /// <summary>
        /// 是否有投过票
        /// </summary>
        public int IsToVotes { get; set; }
        /// <summary>
        /// The post's image list, kept separate from UserImage, the author's single avatar.
        /// </summary>
        public List<string> Image { get; set; }
        public int UserComment { get; set; }
        public string UserImage { get; set; }
        /// <summary>
        /// 动态
        /// </summary>
        public string dynamic { get; set; }
        /// <summary>
        /// Kept as a string, so any ordering by it is string ordering.
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 排名
        /// </summary>
        public int Ranking { get; set; }
    }
}
