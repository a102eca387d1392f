// Stand-in for the Xamarin.Forms.OpenWhatsApp package, which no registry here serves. There is no
// messaging app on this machine: Open prints the chat it would open and records it in Opened.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.OpenWhatsApp
{
    public static class Chat
    {
        public static List<(string Phone, string Message)> Opened { get; } = new List<(string Phone, string Message)>();

        public static void Open(string phone, string message)
        {
            Opened.Add((phone, message));
            Console.WriteLine("[WhatsApp] chat with " + phone + ": " + message);
        }
    }
}
