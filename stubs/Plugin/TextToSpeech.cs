// Stands in for Plugin.TextToSpeech: writes what would be spoken to standard output.
using System;
using System.Threading.Tasks;

namespace Plugin.TextToSpeech
{
    public interface ITextToSpeech
    {
        Task Speak(string text);
    }

    public static class CrossTextToSpeech
    {
        public static ITextToSpeech Current { get; } = new ConsoleSpeech();
    }

    internal class ConsoleSpeech : ITextToSpeech
    {
        public Task Speak(string text)
        {
            Console.Out.WriteLine("Speak: " + text);
            return Task.CompletedTask;
        }
    }
}
