/*
 * Drives FormHelper, ControlInvoker and PrintHelper against real Windows Forms objects. FormHelper
 * keeps open forms keyed by the title it gives them, holds five at most and disposes them on
 * ColseForm. ControlInvoker runs a delegate on a control's own thread and does nothing for a
 * disposed form or a new, unshown button. PrintHelper prints one document through a PrintPage
 * handler.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Com.Common.Tests
{
    /// <summary>
    /// Tests in this collection run one at a time and never beside other collections, since they
    /// share FormHelper's kept forms.
    /// </summary>
    [CollectionDefinition("WinForms", DisableParallelization = true)]
    public class WinFormsCollection
    {
    }

    /// <summary>
    /// Windows Forms under Xvfb, and printing to the CUPS cups-pdf default printer.
    /// </summary>
    [Collection("WinForms")]
    public class WinFormsTests
    {
        [Fact]
        public void FormsAreKeptOneATitleAndFiveAtMost()
        {
            var forms = new List<Form>();
            for (int i = 0; i < 6; i++)
            {
                forms.Add(new Form());
                Assert.Same(forms[i], FormHelper.ShowForm(forms[i], "form" + i));
                Assert.Equal("form" + i, forms[i].Text);
            }

            // Opening the sixth form disposed the first and oldest one, so the count stays at
            // five.
            Assert.True(forms[0].IsDisposed);
            Assert.True(forms[1].Visible);
            using (var again = new Form())
            {
                // A title that is already open returns the kept form, and the new form goes
                // unused.
                Assert.Same(forms[1], FormHelper.ShowForm(again, "form1"));
            }

            FormHelper.ColseForm();
            Assert.All(forms, f => Assert.True(f.IsDisposed));
        }

        [Fact]
        public void FormsThatAreRenamedOrKeptOpenAreStillLetGo()
        {
            var renamed = new Form();
            FormHelper.ShowForm(renamed, "renamed");
            renamed.Text = "other";
            renamed.Close();
            using (var again = new Form())
            {
                // The closed form was dropped even though its title had changed, so the title is
                // free for a new form.
                Assert.Same(again, FormHelper.ShowForm(again, "renamed"));
                again.Text = "other";
                var kept = new Form();
                kept.FormClosing += (s, e) => e.Cancel = true;
                FormHelper.ShowForm(kept, "kept");

                FormHelper.ColseForm();
                // ColseForm disposes renamed forms too, but a form that cancels FormClosing stays
                // alive.
                Assert.False(kept.IsDisposed);
                Assert.True(again.IsDisposed);
            }
        }

        [Fact]
        public void InvokeRunsOnTheControlsThread()
        {
            Form form = null;
            int uiThread = 0;
            var shown = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                uiThread = Thread.CurrentThread.ManagedThreadId;
                form = new Form();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.Start();
            // Shown fires only once Application.Run has displayed the form, so the form's handle
            // exists before any Invoke.
            Assert.True(shown.Wait(10000));

            int ranOn = 0;
            ControlInvoker.Invoke(form, () => ranOn = Thread.CurrentThread.ManagedThreadId);
            Assert.Equal(uiThread, ranOn);

            ControlInvoker.Invoke(form, form.Close);
            // Closing the main form ends Application.Run, which lets the thread finish.
            Assert.True(ui.Join(10000));
            bool ran = false;
            ControlInvoker.Invoke(form, () => ran = true);
            ControlInvoker.Invoke(new Button(), () => ran = true);
            Assert.False(ran);
        }

        [Fact]
        public void LabelIsPrinted()
        {
            int pages = 0;
            PrintHelper.StartPrint((sender, e) =>
            {
                e.Graphics.FillRectangle(Brushes.Black, 10, 10, 100, 20);
                pages++;
            }, new PrinterSettings().PrinterName, "test label");

            Assert.Equal(1, pages);
        }
    }
}
