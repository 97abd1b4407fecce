/*
 * One post or a user's posts, with the author and whether the caller has voted for them.
 */
using System.Collections.Generic;
using CrossCountryApplet.Data.Models;

namespace CrossCountryApplet.ViewModels
{
    public class RespnseDynamic
    {
        public List<@dynamic> dynamic { get; set; }
        public List<UserInfo> user { get; set; }
        public string Openid { get; set; }
        /// <summary>
        /// 是否有投过票
        /// </summary>
        public string IstoVotes { get; set; }
    }
}
