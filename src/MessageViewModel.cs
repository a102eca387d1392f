using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Calvinix
{
    /// <summary>
    /// One message of the open notification thread, as ShowNotify shows it (mirrors ListMessageTable).
    /// </summary>
    public class MessageViewModel
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public bool IsIncoming { get; set; }
        public string NumberNotifi { get; set; }
        public int MessagDateTime { get; set; }
        public bool HasAttachement { get; set; }
        public string AttachementUrl { get; set; }
    }

    /// <summary>
    /// The messages of the thread that is open.
    /// </summary>
    public class MessageListNotify
    {
        public static ObservableCollection<MessageViewModel> MessageList = new ObservableCollection<MessageViewModel>();
    }

    public class MainPageViewModel
    {
        public ObservableCollection<MessageViewModel> Messages { get { return MessageListNotify.MessageList; } }
    }

    /// <summary>
    /// Every notification is an incoming message.
    /// </summary>
    public class MyDataTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate incoming = new DataTemplate(typeof(IncomingViewCell));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return incoming;
        }
    }
}
