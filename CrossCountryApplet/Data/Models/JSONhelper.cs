/*
 * Reads JSON text into an object; text that is not JSON throws.
 */
using Newtonsoft.Json;

namespace CrossCountryApplet.Data.Models
{
    public class JSONhelper
    {
        public static T ConvertToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
