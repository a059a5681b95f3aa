/*
 * Tests Form1, a text editor with a preview box, and Form2, its find bar, by calling their
 * protected On* handlers through reflection, so each event runs synchronously without real input.
 * xUnit builds a new test class, and so a new Form1, for every test, and the constructor deletes
 * the shared save file first. Saved() reads back what the editor wrote. Parallel runs are disabled
 * above because every test uses the same save path and the process-wide Application.OpenForms
 * list.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CENotepad;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CENotepad.Tests
{
    /// <summary>
    /// Drives Form1 and Form2 through the events their InitializeComponent wires. Run with HOME set
    /// to a fresh temporary folder and MONO_IOMAP=all (see README.md).
    /// </summary>
    public class NotepadTests : IDisposable
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Computed once from the Personal folder, so the HOME setting must already be in place
        /// when the test process starts.
        /// </summary>
        private static readonly string SaveFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "CE Notepad", "N.txt");
        private readonly Form1 f1 = new Form1();

        public NotepadTests()
        {
            // Deleting first lets EmptyEditorIsNeverWritten check that the file is absent, and
            // means Saved() only sees writes from the current test.
            File.Delete(SaveFile);
        }

        public void Dispose()
        {
            f1.Dispose();
        }

        private static void Raise(object target, string method, EventArgs e)
        {
            // NonPublic|Instance also finds protected methods inherited from Control or Form, such
            // as OnKeyDown. Invoking one fires that event's handlers at once. An exception thrown
            // by a handler arrives wrapped in TargetInvocationException.
            target.GetType().GetMethod(method, Hidden).Invoke(target, new object[] { e });
        }

        private static T Field<T>(object target, string name)
        {
            // The field is looked up on the runtime type of the target, so the name must be
            // declared there and not on a private base member.
            return (T)target.GetType().GetField(name, Hidden).GetValue(target);
        }

        private static void Key(Form form, Keys keys)
        {
            // Keys go to the form itself, not a child control, so these tests rely on the form's
            // own KeyDown handler seeing the shortcut.
            Raise(form, "OnKeyDown", new KeyEventArgs(keys));
        }

        /// <summary>Shows Form1 and closes the trial notice that Load shows; returns the notice.</summary>
        private Form ShowPastNotice()
        {
            Form notice = null;
            // f1.Show() runs Load, which opens the notice modally and blocks inside its message
            // loop. This timer ticks within that loop and closes the dialog, which lets Show
            // return.
            using (Timer closer = new Timer { Interval = 100 })
            {
                closer.Tick += (s, e) =>
                {
                    // Modal picks out the dialog among the open forms. If it is not open yet, the
                    // lambda tries again on the next 100 ms tick.
                    notice = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (notice != null)
                    {
                        notice.Close();
                    }
                };
                closer.Start();
                f1.Show();
            }
            return notice;
        }

        private Form2 OpenFindBar(string text)
        {
            f1.T1.Text = text;
            Key(f1, Keys.Control | Keys.F);
            // Last() takes the newest find bar if more than one is owned.
            return f1.OwnedForms.OfType<Form2>().Last();
        }

        private static string Saved()
        {
            byte[] bytes = File.ReadAllBytes(SaveFile);
            // The first three bytes must be the UTF-8 byte order mark. Only the bytes after it are
            // decoded.
            Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
            return Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
        }

        [Fact]
        public void StartShowsTrialNoticeThenWindow()
        {
            Form notice = ShowPastNotice();

            Assert.Equal("Trial Edition", notice.Text);
            Assert.StartsWith("You can buy the formal edition,", Field<string>(notice, "msgbox_text"));
            Assert.True(f1.Visible);
        }

        [Fact]
        public void ClickOrCtrlWCopiesTextAndCaretToPreview()
        {
            TextBox t2 = Field<TextBox>(f1, "T2");
            f1.T1.Text = "héllo";
            f1.T1.SelectionStart = 2;
            Raise(f1.T1, "OnClick", EventArgs.Empty);
            Assert.Equal("héllo", t2.Text);
            Assert.Equal(2, t2.SelectionStart);
            // The title shows the text length: "héllo" has 5 characters.
            Assert.Equal("5", f1.Text);

            f1.T1.Text = "ab";
            f1.T1.SelectionStart = 1;
            Key(f1, Keys.Control | Keys.W);
            Assert.Equal("ab", t2.Text);
            Assert.Equal(1, t2.SelectionStart);
            Assert.Equal("2", f1.Text);
        }

        [Fact]
        public void CtrlSReplacesSaveFileWithUtf8Text()
        {
            // The first text is longer than the second, so a leftover tail in Saved() would show
            // that the file was overwritten in place instead of replaced.
            f1.T1.Text = "a longer first text";
            Key(f1, Keys.Control | Keys.S);
            f1.T1.Text = "zweite ü";
            Key(f1, Keys.Control | Keys.S);

            Assert.Equal("zweite ü", Saved());
            Assert.Equal("Saved", f1.Text);
        }

        [Fact]
        public void ClosingSaves()
        {
            f1.T1.Text = "on close";
            Raise(f1, "OnFormClosing", new FormClosingEventArgs(CloseReason.UserClosing, false));

            Assert.Equal("on close", Saved());
        }

        [Fact]
        public void TimerSavesEveryTenMinutes()
        {
            Timer tm = Field<Timer>(f1, "TM");
            Assert.True(tm.Enabled);
            Assert.Equal(600000, tm.Interval);

            f1.T1.Text = "autosaved";
            Raise(tm, "OnTick", EventArgs.Empty);

            Assert.Equal("autosaved", Saved());
        }

        [Fact]
        public void EmptyEditorIsNeverWritten()
        {
            Key(f1, Keys.Control | Keys.S);
            Raise(Field<Timer>(f1, "TM"), "OnTick", EventArgs.Empty);
            Raise(f1, "OnFormClosing", new FormClosingEventArgs(CloseReason.UserClosing, false));

            Assert.False(File.Exists(SaveFile));
            Assert.NotEqual("Saved", f1.Text);
        }

        [Fact]
        public void CtrlASelectsAllInFocusedEditorElsePreview()
        {
            // The form must be visible, or Focus() has no effect and the Ctrl+A routing cannot be
            // observed.
            ShowPastNotice();
            TextBox t2 = Field<TextBox>(f1, "T2");
            f1.T1.Text = "editor";
            t2.Text = "preview";
            f1.T1.Focus();
            Key(f1, Keys.Control | Keys.A);
            Assert.Equal("editor", f1.T1.SelectedText);
            Assert.Equal("", t2.SelectedText);

            t2.Focus();
            Key(f1, Keys.Control | Keys.A);
            Assert.Equal("preview", t2.SelectedText);
        }

        [Fact]
        public void CtrlMMinimizes()
        {
            Key(f1, Keys.Control | Keys.M);

            Assert.Equal(FormWindowState.Minimized, f1.WindowState);
        }

        [Fact]
        public void CtrlFOpensFindBarThatXCloses()
        {
            Form2 f2 = OpenFindBar("text");
            Assert.True(f2.Visible);
            Label x = f2.Controls.OfType<Label>().Single();
            Assert.Equal("X", x.Text);

            Raise(x, "OnClick", EventArgs.Empty);

            Assert.True(f2.IsDisposed);
        }

        [Fact]
        public void EnterFindsNextIgnoringCaseAndWraps()
        {
            // Ignoring case, "aB" matches at 0, 3 and 6, and the title counts matches 1, 2, 3
            // (start/3+1). A fourth Enter finds nothing and shows "0". A fifth wraps back to 0 and
            // shows "1".
            Form2 f2 = OpenFindBar("Ab ab AB");
            f2.TF.Text = "aB";
            foreach (int start in new[] { 0, 3, 6 })
            {
                Key(f2, Keys.Enter);
                Assert.Equal(start, f1.T1.SelectionStart);
                Assert.Equal(2, f1.T1.SelectionLength);
                Assert.Equal((start / 3 + 1).ToString(), f1.Text);
            }
            Key(f2, Keys.Enter);
            Assert.Equal("0", f1.Text);
            Key(f2, Keys.Enter);
            Assert.Equal(0, f1.T1.SelectionStart);
            Assert.Equal("1", f1.Text);
        }

        [Fact]
        public void F3FindsNextWithExactCase()
        {
            // With exact case, "ab" skips "AB" at 3, so the second press lands on 6 with count
            // "2". The third press runs past the end and shows "0".
            Form2 f2 = OpenFindBar("ab AB ab");
            f2.TF.Text = "ab";
            Key(f2, Keys.F3);
            Assert.Equal(0, f1.T1.SelectionStart);
            Key(f2, Keys.F3);
            Assert.Equal(6, f1.T1.SelectionStart);
            Assert.Equal("2", f1.Text);
            Key(f2, Keys.F3);
            Assert.Equal("0", f1.Text);
        }

        [Fact]
        public void SearchSkipsOverlapsAndRestartsWhenTextShrank()
        {
            // In "aaaa", the second match of "aa" is at 2, not 1, so each search resumes after the
            // end of the previous match. After the text shrinks to "aa", the stored position lies
            // beyond the end, and F3 starts again from 0.
            Form2 f2 = OpenFindBar("aaaa");
            f2.TF.Text = "aa";
            Key(f2, Keys.Enter);
            Key(f2, Keys.Enter);
            Assert.Equal(2, f1.T1.SelectionStart);
            Assert.Equal("2", f1.Text);

            f1.T1.Text = "aa";
            Key(f2, Keys.F3);
            Assert.Equal(0, f1.T1.SelectionStart);
            Assert.Equal(2, f1.T1.SelectionLength);
        }

        [Fact]
        public void PauseReplacesSelection()
        {
            // Pause replaces only the selected first "two", giving "one 2two". The next Enter
            // finds "two" at 5, and the title shows "2" because the match count carries on from
            // before the replacement.
            Form2 f2 = OpenFindBar("one twotwo");
            f2.TF.Text = "two";
            f2.TR.Text = "2";
            Key(f2, Keys.Enter);
            Key(f2, Keys.Pause);
            Assert.Equal("one 2two", f1.T1.Text);

            Key(f2, Keys.Enter);
            Assert.Equal(5, f1.T1.SelectionStart);
            Assert.Equal("2", f1.Text);
        }

        [Fact]
        public void EmptyBoxesOrNoSelectionDoNothing()
        {
            // The find box is left empty and the selection is cleared. Enter and F3 must then
            // leave the title and selection alone.
            Form2 f2 = OpenFindBar("one two");
            f1.Text = "title";
            f1.T1.Select(0, 0);
            Key(f2, Keys.Enter);
            Key(f2, Keys.F3);
            Assert.Equal("title", f1.Text);
            Assert.Equal(0, f1.T1.SelectionLength);

            f2.TR.Text = "2";
            // Pause with no selection leaves the text as it was. The second case selects text but
            // leaves the replacement box empty, and that also changes nothing.
            Key(f2, Keys.Pause);
            Assert.Equal("one two", f1.T1.Text);

            f2.TR.Text = "";
            f1.T1.Select(0, 3);
            Key(f2, Keys.Pause);
            Assert.Equal("one two", f1.T1.Text);
        }
    }
}
