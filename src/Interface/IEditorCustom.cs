/*
 * Editor subclass that adds no behavior; its constructor has an empty body.
 */
using Xamarin.Forms;

namespace Calvinix.Interface
{
    public class IEditorCustom : Editor
    {
        public IEditorCustom()
        {
        }
    }
}
