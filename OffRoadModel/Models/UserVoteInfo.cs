using System.ComponentModel.DataAnnotations.Schema;

namespace OffRoadModel.Models {
    /// <summary>
    /// 用户投票
    /// </summary>
    [Table("uservoteinfo")]
    public class UserVoteInfo {
        public int id { get; set; }

        /// <summary>
        /// 投票人
        /// </summary>
        public string OpenId { get; set; }

        /// <summary>
        /// 被投票人
        /// </summary>
        public string ToOpenId { get; set; }

        /// <summary>
        /// 动态
        /// </summary>
        public int dynamicId { get; set; }
    }
}
