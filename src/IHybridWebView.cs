/*
 * A Forms view that carries a bindable Uri and a single registered string callback; InvokeAction
 * forwards data to that callback until Cleanup clears it.
 */
using System;
using Xamarin.Forms;
namespace Calvinix
{
  public class IHybridWebView : Xamarin.Forms.View
    {
        /// <summary>
        /// Only one callback is held at a time, and RegisterAction replaces any earlier one.
        /// </summary>
        Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(IHybridWebView),
            defaultValue: default(string));
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        /// <summary>
        /// Does nothing when no callback is registered or data is null, so calls made before
        /// registration or after Cleanup are dropped.
        /// </summary>
        public void InvokeAction(string data)
        {
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }
    }
}
