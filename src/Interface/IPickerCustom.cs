/*
 * Internal Picker subclass that adds no behavior; its constructor has an empty body.
 */
using Xamarin.Forms;

namespace Calvinix.Interface
{
    internal class IPickerCustom : Picker
    {
        public IPickerCustom()
        {
        }
    }
}
