namespace CrossCountryApplet.Data.Models
{
}
