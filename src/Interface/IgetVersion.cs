/*
 * Contract returning a version string and an integer build number.
 */
namespace Calvinix.Interface
{
    public interface IgetVersion
    {
        string GetVersion();
        int GetBuild();
    }
}
