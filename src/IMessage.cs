/*
 * Contract with two methods, each showing a given message as an alert, one long and one short.
 */
namespace Calvinix
{
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }
}
