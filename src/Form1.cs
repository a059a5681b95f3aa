/*
 * Runs a small notepad window in which T1 is the editable text and the read-only T2 shows a copy
 * of it, refreshed on request. Ctrl+S, a timer tick and form closing each write T1's text to N.txt
 * in UTF-8, but only when the text is not empty. Ctrl+F opens a Form2 search bar that reaches back
 * into T1 through its Owner, and several handlers share the window title as a status line.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace CENotepad
{
    public class Form1 : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox T2;
        internal System.Windows.Forms.TextBox T1;
        private System.Windows.Forms.Timer TM;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.T1 = new System.Windows.Forms.TextBox();
            this.T2 = new System.Windows.Forms.TextBox();
            this.TM = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // T1
            // 
            this.T1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.T1.CausesValidation = false;
            this.T1.Font = new System.Drawing.Font("Verdana", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.T1.HideSelection = false;
            this.T1.Location = new System.Drawing.Point(0, 0);
            this.T1.Margin = new System.Windows.Forms.Padding(0);
            this.T1.MaxLength = 0;
            this.T1.Multiline = true;
            this.T1.Name = "T1";
            this.T1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.T1.Size = new System.Drawing.Size(1018, 350);
            this.T1.TabIndex = 0;
            this.T1.Click += new System.EventHandler(this.T1_Click);
            // 
            // T2
            // 
            this.T2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.T2.CausesValidation = false;
            this.T2.Font = new System.Drawing.Font("Verdana", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.T2.Location = new System.Drawing.Point(0, 358);
            this.T2.Margin = new System.Windows.Forms.Padding(0);
            this.T2.MaxLength = 0;
            this.T2.Multiline = true;
            this.T2.Name = "T2";
            this.T2.ReadOnly = true;
            this.T2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.T2.Size = new System.Drawing.Size(1018, 350);
            this.T2.TabIndex = 1;
            this.T2.TabStop = false;
            // 
            // TM
            // 
            this.TM.Enabled = true;
            this.TM.Interval = 600000;
            this.TM.Tick += new System.EventHandler(this.TM_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(1018, 710);
            this.Controls.Add(this.T2);
            this.Controls.Add(this.T1);
            this.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private string sa = "Saved";
        private string mt = "Trial Edition";
        private string mk = "You can buy the formal edition, if you are satisfied with this software.";
        /// <summary>
        /// The file path below must stay inside this folder, because saving only creates this one
        /// directory.
        /// </summary>
        private string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\CE Notepad\\";
        private string file = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\CE Notepad\\N.txt";

        public Form1()
        {
            this.InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Load runs before the window first appears, so this box blocks startup until it is
            // dismissed.
            MessageBox.Show(mk, mt, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// Copies T1 into T2, puts T2's caret at T1's caret index and scrolls there, so T2 shows
        /// the same region. The title becomes the character count, for example "hello" gives "5".
        /// </summary>
        private void T1_Click(object sender, EventArgs e)
        {
            T2.Text = T1.Text;
            T2.SelectionStart = T1.SelectionStart;
            T2.ScrollToCaret();
            Text = T1.Text.Length.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// KeyPreview is set, so these shortcuts reach the form even while a text box has focus.
        /// Each check runs independently.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.F)
            {
                // A new bar is made on every Ctrl+F, each with its own search state. Owner must be
                // set because Form2 casts Owner back to Form1.
                Form2 f2 = new Form2(this);
                f2.Owner = this;
                f2.Show();
            }
            // Empty text is not saved, so an existing N.txt is never replaced by an empty file.
            if (e.Control && e.KeyCode == Keys.S && !string.IsNullOrEmpty(T1.Text))
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // FileMode.Create truncates any earlier N.txt before writing.
                FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                sw.Write(T1.Text);
                sw.Flush();
                sw.Close();
                fs.Close();
                // The title keeps showing this until a click, Ctrl+W or a Form2 search overwrites
                // it.
                Text = sa;
            }
            if (e.Control && e.KeyCode == Keys.W)
            {
                T2.Text = T1.Text;
                T2.SelectionStart = T1.SelectionStart;
                T2.ScrollToCaret();
                Text = T1.Text.Length.ToString(CultureInfo.InvariantCulture);
            }
            if (e.Control && e.KeyCode == Keys.A)
            {
                if (T1.Focused)
                {
                    T1.SelectAll();
                }
                else
                {
                    T2.SelectAll();
                }
            }
            if (e.Control && e.KeyCode == Keys.M)
            {
                WindowState = FormWindowState.Minimized;
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!string.IsNullOrEmpty(T1.Text))
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                sw.Write(T1.Text);
                sw.Flush();
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Fires every 600000 ms, which is ten minutes, and saves under the same rules as Ctrl+S.
        /// </summary>
        private void TM_Tick(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(T1.Text))
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                sw.Write(T1.Text);
                sw.Flush();
                sw.Close();
                fs.Close();
            }
        }
    }
}
