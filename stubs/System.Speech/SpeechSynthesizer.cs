// Stand-in for System.Speech.Synthesis, the Windows speech engine and its sound device, which are not here.
// SpeakAsync returns at once; on another thread it "speaks" the text as one line on standard output,
// then raises SpeakCompleted.
using System;
using System.Threading.Tasks;

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer
    {
        public event EventHandler<SpeakCompletedEventArgs> SpeakCompleted;

        public void SpeakAsync(string textToSpeak)
        {
            Task.Run(() =>
            {
                Console.WriteLine(textToSpeak);
                SpeakCompleted?.Invoke(this, new SpeakCompletedEventArgs());
            });
        }
    }

    public class SpeakCompletedEventArgs : EventArgs
    {
    }
}
