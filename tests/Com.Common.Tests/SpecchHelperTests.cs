/*
 * Captures what SpecchHelper writes to the console and checks three things: queued texts come out
 * one per line in queue order, a text queued before the helper is first used is still spoken, and
 * ClearVoiceText drops pending texts. Each test goes through SpeakUntil, which swaps Console.Out
 * for a synchronized writer, runs the queueing step, waits for the final text and then restores
 * the console.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Com.Common.Tests
{
    public class SpecchHelperTests
    {
        /// <summary>
        /// Queues texts and gives what the speech stand-in wrote to the console once it has spoken the last one.
        /// </summary>
        private static string SpeakUntil(string last, Action queue)
        {
            var spoken = new StringWriter();
            // Output can arrive while this thread polls, so writes go through the synchronized
            // wrapper, and locking on that wrapper while reading keeps a read from overlapping a
            // write.
            var synced = TextWriter.Synchronized(spoken);
            var console = Console.Out;
            Console.SetOut(synced);
            try
            {
                Assert.NotNull(SpecchHelper.Specch);
                queue();
                // SpinUntil returns false after 5000 ms instead of throwing, so a timeout shows up
                // as a failed comparison in the caller.
                SpinWait.SpinUntil(() => { lock (synced) { return spoken.ToString().Contains(last); } }, 5000);
            }
            finally
            {
                Console.SetOut(console);
            }
            return spoken.ToString();
        }

        [Fact]
        public void TextsAreSpokenOneAtATimeInOrder()
        {
            var spoken = SpeakUntil("second", () =>
            {
                SpecchHelper.AddVoiceText("first");
                SpecchHelper.AddVoiceText("second");
            });

            Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, spoken);
        }

        [Fact]
        public void TextsQueuedBeforeTheSpeakerStartsAreSpoken()
        {
            // a new domain, where nothing has used SpecchHelper yet
            var domain = AppDomain.CreateDomain("speech", null, AppDomain.CurrentDomain.SetupInformation);
            // DoCallBack runs QueueBeforeStart inside the new domain, so it sees SpecchHelper's
            // state fresh.
            domain.DoCallBack(QueueBeforeStart);
        }

        private static void QueueBeforeStart()
        {
            SpecchHelper.ClearVoiceText();
            SpecchHelper.AddVoiceText("early");
            Assert.Equal("early" + Environment.NewLine, SpeakUntil("early", () => { }));
        }

        [Fact]
        public void ClearDropsTextsNotYetSpoken()
        {
            var spoken = SpeakUntil("last", () =>
            {
                SpecchHelper.AddVoiceText("one");
                SpecchHelper.AddVoiceText("two");
                SpecchHelper.AddVoiceText("three");
                // "one" and "two" may already be spoken when the clear runs, so only "three" is
                // checked to be absent.
                SpecchHelper.ClearVoiceText();
                SpecchHelper.AddVoiceText("last");
            });

            Assert.DoesNotContain("three", spoken);
            Assert.EndsWith("last" + Environment.NewLine, spoken);
        }
    }
}
