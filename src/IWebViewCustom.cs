/*
 * Declares an empty WebView subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace Calvinix
{
    public class IWebViewCustom : WebView
    {
    }
}
