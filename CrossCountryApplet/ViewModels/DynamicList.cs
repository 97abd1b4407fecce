/*
 * One entry of a user's post list: the post's text, first image, time and vote count.
 */
namespace CrossCountryApplet.ViewModels
{
    public class DynamicList
    {
        public int dynamicId { get; set; }
        public string Openid { get; set; }
        public string Content { get; set; }
        public string Image { get; set; }
        public string CreateTime { get; set; }
        public int Votes { get; set; }
    }
}
