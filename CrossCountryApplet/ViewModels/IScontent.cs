/*
 * The text that a content check is asked about.
 */
namespace CrossCountryApplet.ViewModels
{
    public class IScontent
    {
        public string content { get; set; }
    }
}
