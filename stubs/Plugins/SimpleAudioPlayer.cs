// Stand-in for the Xam.Plugin.SimpleAudioPlayer package, which no registry here serves. This
// machine plays no sound: Load reads the sound fully and Play prints what it would play.
// LoadedLength and PlayCount let a test check it.
using System;
using System.IO;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(Stream audioStream);
        void Play();
    }

    public class SimpleAudioPlayerImplementation : ISimpleAudioPlayer
    {
        public long LoadedLength { get; private set; }
        public int PlayCount { get; private set; }

        public bool Load(Stream audioStream)
        {
            var buffer = new MemoryStream();
            audioStream.CopyTo(buffer);
            LoadedLength = buffer.Length;
            return true;
        }

        public void Play()
        {
            PlayCount++;
            Console.WriteLine("[Audio] playing sound of " + LoadedLength + " bytes");
        }
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer Current { get; } = new SimpleAudioPlayerImplementation();
    }
}
