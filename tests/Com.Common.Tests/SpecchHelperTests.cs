using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Com.Common.Tests
{
    public class SpecchHelperTests
    {
        private static string Speak(Action queue, int count)
        {
            var spoken = new StringWriter();
            var console = Console.Out;
            Console.SetOut(TextWriter.Synchronized(spoken));
            var done = new CountdownEvent(count);
            EventHandler<System.Speech.Synthesis.SpeakCompletedEventArgs> completed = (s, e) => done.Signal();
            SpecchHelper.Specch.SpeakCompleted += completed;
            try
            {
                queue();
                done.Wait(1000);
            }
            finally
            {
                SpecchHelper.Specch.SpeakCompleted -= completed;
                Console.SetOut(console);
            }
            return spoken.ToString();
        }

        [Fact]
        public void TextsAreSpokenOneAtATimeInOrder()
        {
            var spoken = Speak(() =>
            {
                SpecchHelper.AddVoiceText("first");
                SpecchHelper.AddVoiceText("second");
            }, 2);

            Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, spoken);
        }

        [Fact]
        public void ClearDropsTextsNotYetSpoken()
        {
            var spoken = Speak(() =>
            {
                SpecchHelper.AddVoiceText("one");
                SpecchHelper.AddVoiceText("two");
                SpecchHelper.AddVoiceText("three");
                SpecchHelper.ClearVoiceText();
            }, 3);

            Assert.DoesNotContain("three", spoken);
        }
    }
}
