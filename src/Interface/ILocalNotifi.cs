/*
 * Contract with a single parameterless Get method that returns a bool.
 */
namespace Calvinix.Interface
{
    public interface ILocalNotifi
    {
        bool Get();
    }
}
