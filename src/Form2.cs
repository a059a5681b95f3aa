/*
 * Provides a borderless, always-on-top find and replace bar for the owning Form1's T1. TF holds
 * the search term and TR the replacement. A search position is kept across key presses: Enter
 * searches without regard to case and F3 with case. Each match is selected in T1 and the running
 * match count is written to Form1's title. Pause replaces T1's current selection with TR's text.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace CENotepad
{
    public class Form2 : Form
    {
        /// <summary>
        /// Index in T1 where the next search begins. It persists between key presses and is shared
        /// by Enter, F3 and Pause.
        /// </summary>
        private int start;
        private int found;
        /// <summary>
        /// Number of matches found since the last wrap.
        /// </summary>
        private int count;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label LC;
        internal System.Windows.Forms.TextBox TF;
        internal System.Windows.Forms.TextBox TR;

        private string closeText = "X";

        public Form2(Form1 f1)
        {
            InitializeComponent();
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            LC.Text = closeText;
        }

        /// <summary>
        /// The form has no border or title bar, so clicking this label is the way to close it with
        /// the mouse.
        /// </summary>
        private void LC_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Form2_KeyDown(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrEmpty(TF.Text) && e.KeyCode == Keys.Enter)
            {
                Form1 f1 = (Form1)Owner;
                if (!string.IsNullOrEmpty(f1.T1.Text))
                {
                    // T1 may have shrunk since the last search, and IndexOf throws if the start
                    // index passes the length. For example, start 12 with an 8-character text
                    // resets to 0.
                    if (start > f1.T1.Text.Length)
                    {
                        start = 0;
                    }
                    // Example: T1 "abcabc", TF "BC" and start 0 gives found 1, selects "bc", sets
                    // start to 3 and shows count 1. The next press gives 4 and 2. A third press at
                    // start 6 finds nothing, so it wraps and shows 0.
                    found = f1.T1.Text.IndexOf(TF.Text, start, StringComparison.InvariantCultureIgnoreCase);
                    if (found == -1)
                    {
                        // No match after start: wrap to index 0, and count becomes 0 after the
                        // increment below.
                        found = start = 0; count = -1;
                    }
                    else
                    {
                        f1.T1.Select(found, TF.Text.Length);
                        start = found + TF.Text.Length;
                    }
                    count++;
                    f1.T1.ScrollToCaret();
                    f1.Text = count.ToString(CultureInfo.InvariantCulture);
                }
            }
            if (!string.IsNullOrEmpty(TF.Text) && e.KeyCode == Keys.F3)
            {
                Form1 f1 = (Form1)Owner;
                if (!string.IsNullOrEmpty(f1.T1.Text))
                {
                    if (start > f1.T1.Text.Length)
                    {
                        start = 0;
                    }
                    // Same as Enter but case-sensitive, so "BC" would not match "bc". Both keys
                    // share start and count.
                    found = f1.T1.Text.IndexOf(TF.Text, start, StringComparison.InvariantCulture);
                    if (found == -1)
                    {
                        found = start = 0; count = -1;
                    }
                    else
                    {
                        f1.T1.Select(found, TF.Text.Length);
                        start = found + TF.Text.Length;
                    }
                    count++;
                    f1.T1.ScrollToCaret();
                    f1.Text = count.ToString(CultureInfo.InvariantCulture);
                }
            }
            if (!string.IsNullOrEmpty(TR.Text) && e.KeyCode == Keys.Pause)
            {
                Form1 f1 = (Form1)Owner;
                if (!string.IsNullOrEmpty(f1.T1.SelectedText))
                {
                    f1.T1.SelectedText = TR.Text;
                    // A start of 0, fresh or just wrapped, is left alone. Otherwise it moves to
                    // the caret after the inserted text, so the next search does not look inside
                    // the replacement.
                    if (start != 0)
                    {
                        start = f1.T1.SelectionStart;
                    }
                }
            }
        }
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
            LC = new System.Windows.Forms.Label();
            TF = new System.Windows.Forms.TextBox();
            TR = new System.Windows.Forms.TextBox();
            SuspendLayout();
            // 
            // LC
            // 
            LC.BackColor = System.Drawing.Color.FromArgb(255, 128, 0);
            LC.Font = new System.Drawing.Font("Verdana", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            LC.ForeColor = System.Drawing.Color.White;
            LC.Location = new System.Drawing.Point(0, 0);
            LC.Margin = new System.Windows.Forms.Padding(0);
            LC.Name = "LC";
            LC.Size = new System.Drawing.Size(40, 25);
            LC.TabIndex = 0;
            LC.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            LC.UseMnemonic = false;
            LC.Click += LC_Click;
            // 
            // TF
            // 
            TF.BackColor = System.Drawing.Color.FromArgb(192, 192, 255);
            TF.BorderStyle = System.Windows.Forms.BorderStyle.None;
            TF.CausesValidation = false;
            TF.Font = new System.Drawing.Font("Verdana", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            TF.ForeColor = System.Drawing.Color.White;
            TF.HideSelection = false;
            TF.Location = new System.Drawing.Point(44, 0);
            TF.Margin = new System.Windows.Forms.Padding(0);
            TF.MaxLength = 400;
            TF.Name = "TF";
            TF.Size = new System.Drawing.Size(200, 25);
            TF.TabIndex = 1;
            // 
            // TR
            // 
            TR.BackColor = System.Drawing.Color.FromArgb(255, 192, 255);
            TR.BorderStyle = System.Windows.Forms.BorderStyle.None;
            TR.CausesValidation = false;
            TR.Font = new System.Drawing.Font("Verdana", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            TR.ForeColor = System.Drawing.Color.White;
            TR.HideSelection = false;
            TR.Location = new System.Drawing.Point(250, 0);
            TR.Margin = new System.Windows.Forms.Padding(0);
            TR.MaxLength = 400;
            TR.Name = "TR";
            TR.Size = new System.Drawing.Size(200, 25);
            TR.TabIndex = 2;
            // 
            // Form2
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 14F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            CausesValidation = false;
            ClientSize = new System.Drawing.Size(450, 25);
            Controls.Add(TR);
            Controls.Add(TF);
            Controls.Add(LC);
            Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            KeyPreview = true;
            Location = new System.Drawing.Point(285, 0);
            Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            MaximizeBox = false;
            MinimumSize = new System.Drawing.Size(450, 25);
            Name = "Form2";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            TopMost = true;
            Load += Form2_Load;
            KeyDown += Form2_KeyDown;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
