/*
 * Contract returning a base URL string; LocationGeozona uses it as the BaseUrl of its HTML page.
 */
namespace Calvinix.Interface
{
    public interface IBaseUrl
    {
        string Get();
    }
}
