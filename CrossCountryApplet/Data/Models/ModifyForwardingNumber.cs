/*
 * Request body holding a single integer post id, DynamicId.
 */
namespace CrossCountryApplet.Data.Models
{
    public class ModifyForwardingNumber
    {
        /// <summary>
        /// 动态标致
        /// </summary>
        public int DynamicId { get; set; }
    }
}
