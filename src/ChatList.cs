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
