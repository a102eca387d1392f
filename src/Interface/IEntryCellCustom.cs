/*
 * Internal EntryCell subclass that adds no behavior; its constructor has an empty body.
 */
using Xamarin.Forms;

namespace Calvinix.Interface
{
    internal class IEntryCellCustom : EntryCell
    {
        public IEntryCellCustom()
        {
        }
    }
}
