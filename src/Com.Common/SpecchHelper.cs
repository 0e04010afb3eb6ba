/*
 * Queues text for speech and speaks it one item at a time on a background loop. Reading Specch the
 * first time creates the synthesizer and starts that loop, so queued text stays silent until
 * something has read Specch. isSpeck is set before each SpeakAsync and cleared by SpeakCompleted,
 * which keeps the next item waiting until the current one ends.
 */
namespace Com.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Speech.Synthesis;
    using System.Threading.Tasks;

    public static class SpecchHelper
    {
        /// <summary>
        /// 语音队列
        /// </summary>
        private static Queue<string> textQueue = new Queue<string>();

        private static SpeechSynthesizer speech = null;

        private static object lockobj = new object();

        /// <summary>
        /// True from the moment an item is handed to SpeakAsync until SpeakCompleted fires.
        /// </summary>
        private static bool isSpeck = false;

        public static SpeechSynthesizer Specch
        {
            get
            {
                if (speech == null)
                {
                    speech = new SpeechSynthesizer();
                    speech.SpeakCompleted += Speech_SpeakCompleted;

                    Task task = new Task(speck);
                    task.Start();
                }

                return speech;
            }
        }

        private static void Speech_SpeakCompleted(object sender, SpeakCompletedEventArgs e)
        {
            isSpeck = false;
        }

        /// <summary>
        /// Never returns: polls every 100 ms, and reading Specch here does not start a second loop
        /// because speech is already set.
        /// </summary>
        private static void speck()
        {
          
            while (true)
            {
                try
                {
                    if (!isSpeck)
                    {
                        lock (lockobj)
                        {
                            if (textQueue.Count > 0)
                            {
                                isSpeck = true;
                                var text = textQueue.Dequeue();
                                Specch.SpeakAsync(text);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Resets the flag so one failing item does not block later ones; the error is
                    // only traced.
                    isSpeck = false;
                    Trace.Write(string.Format("语音播报异常，原因：{0}", ex.Message), "error");
                }
                finally
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public static void AddVoiceText(string text)
        {
            lock (lockobj)
            {
                textQueue.Enqueue(text);
            }
        }

        /// <summary>
        /// Drops only items not yet dequeued; an utterance already started keeps playing.
        /// </summary>
        public static void ClearVoiceText()
        {
            lock (lockobj)
            {
                textQueue.Clear();
            }
        }
    }
}
