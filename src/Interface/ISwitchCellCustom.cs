/*
 * Internal SwitchCell subclass that adds no behavior; its constructor has an empty body.
 */
using Xamarin.Forms;

namespace Calvinix.Interface
{
    internal class ISwitchCellCustom : SwitchCell
    {
        public ISwitchCellCustom()
        {
        }
    }
}
