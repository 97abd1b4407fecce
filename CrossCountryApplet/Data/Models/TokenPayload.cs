/*
 * A plain holder of two settable values, an integer KeyId and a string Code, with no checks or
 * defaults.
 */
using Microsoft.AspNetCore.Localization.Routing;
using OffRoadModel.Models;

namespace CrossCountryApplet.Data.Models
{
    public class TokenPayload
    {
        /// <summary>
        /// 游戏Keyid
        /// </summary>
        public int KeyId { get; set; }

        /// <summary>
        /// 投票Code
        /// </summary>
        public string Code { get; set; }
    }
}
