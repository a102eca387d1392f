/*
 * Holds one chat-thread row (title, phone number, count text and badge flag), plus two static
 * observable collections of such rows that are shared across the whole process for binding.
 */
namespace Calvinix
{
    public class ChatList
    {
        public string TitleChat { get; set; }
        public string NumberPhone { get; set; }
        public string Count { get; set; }
        public bool badges { get; set; }
    }
}

namespace Calvinix
{
    /// <summary>
    /// The notification threads by vehicle.
    /// </summary>
    public class ListaChat
    {
        /// <summary>
        /// A single instance serves the whole app, and adding or removing rows raises
        /// collection-change notifications to any bound view.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<ChatList> chatlist = new System.Collections.ObjectModel.ObservableCollection<ChatList>();
    }

    /// <summary>
    /// The notification threads by type.
    /// </summary>
    public class ListaChatTN
    {
        public static System.Collections.ObjectModel.ObservableCollection<ChatList> chatlist = new System.Collections.ObjectModel.ObservableCollection<ChatList>();
    }
}
