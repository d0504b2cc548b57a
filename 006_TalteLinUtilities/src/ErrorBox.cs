/*
 * Shows an exception in a modal, topmost dialog. The static Show builds a private instance whose
 * constructor lays out the controls, then replaces their designer text with the static strings,
 * the exception message and the full exception text. Changing those static strings before calling
 * Show therefore alters every later box. Show makes the cursor visible, blocks until the user
 * closes the dialog with OK, then disposes it. The string overload wraps its text in a
 * SmartException first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

namespace TalteLin.Utilities
{
	public class ErrorBox : Form
	{
		/// <summary>
		/// Read only in the constructor, so a change here affects boxes created afterwards.
		/// </summary>
		public static string CaptionString	  = "Error!";
		public static string BigString		  = "ERROR!";
		public static string HeaderString	  = "An error has occured in the application:";
		public static string AdviceString = "Please report this problem to the application manufacturer.";
		public static string OkString		  = "OK";

        private Label BigText;
        private Label HeaderText;
        private Label MessageText;
        private Label AdviceText;
        private TextBox DetailsText;
        private Button OkButton;

		/// <summary>
		/// DetailsText is added first because WinForms docks controls in reverse order of addition.
		/// That lets the Fill-docked details box take whatever space the edge-docked controls
		/// leave.
		/// </summary>
		private void InitializeComponent()
		{ 
			this.BigText = new Label();
			this.HeaderText = new Label();
			this.MessageText = new Label();
			this.AdviceText = new Label();
			this.DetailsText = new TextBox();
			this.OkButton = new Button();
			this.SuspendLayout();
			// 
			// BigText
			// 
			this.BigText.Dock = DockStyle.Left;
			this.BigText.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.BigText.ForeColor = Color.Red;
			this.BigText.Location = new Point(8, 8);
			this.BigText.Name = "BigText";
			this.BigText.Size = new Size(88, 300);
			this.BigText.TabIndex = 0;
			this.BigText.Text = "ERROR";
			// 
			// HeaderText
			// 
			this.HeaderText.Dock = DockStyle.Top;
			this.HeaderText.Location = new Point(96, 8);
			this.HeaderText.Name = "HeaderText";
			this.HeaderText.Size = new Size(388, 16);
			this.HeaderText.TabIndex = 1;
			this.HeaderText.Text = "An error has occured in the application:";
			// 
			// MessageText
			// 
			this.MessageText.Dock = DockStyle.Top;
			this.MessageText.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.MessageText.Location = new Point(96, 24);
			this.MessageText.Name = "MessageText";
			this.MessageText.Size = new Size(388, 32);
			this.MessageText.TabIndex = 2;
			this.MessageText.Text = "Error message goes here.";
			this.MessageText.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// AdviceText
			// 
			this.AdviceText.Dock = DockStyle.Bottom;
			this.AdviceText.Location = new Point(96, 228);
			this.AdviceText.Name = "AdviceText";
			this.AdviceText.Size = new Size(388, 48);
			this.AdviceText.TabIndex = 3;
			this.AdviceText.Text = "It is recommended that you restart your computer, bla bla bla...";
			this.AdviceText.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// DetailsText
			// 
			this.DetailsText.Dock = DockStyle.Fill;
			this.DetailsText.Location = new Point(96, 56);
			this.DetailsText.Multiline = true;
			this.DetailsText.Name = "DetailsText";
			this.DetailsText.ReadOnly = true;
			this.DetailsText.ScrollBars = ScrollBars.Both;
			this.DetailsText.Size = new Size(388, 172);
			this.DetailsText.TabIndex = 4;
			this.DetailsText.Text = "Error details go here.";
			this.DetailsText.WordWrap = false;
			// 
			// OkButton
			// 
			this.OkButton.BackColor = Color.FromArgb(255, 192, 128);
			this.OkButton.Dock = DockStyle.Bottom;
			this.OkButton.Location = new Point(96, 276);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new Size(388, 32);
			this.OkButton.TabIndex = 0;
			this.OkButton.Text = "OK";
			this.OkButton.Click += new EventHandler(this.OkButton_Click);
			// 
			// ErrorBox
			// 
			this.AcceptButton = this.OkButton;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.BackColor = Color.White;
			this.ClientSize = new Size(492, 316);
			this.Controls.Add(this.DetailsText);
			this.Controls.Add(this.AdviceText);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.MessageText);
			this.Controls.Add(this.HeaderText);
			this.Controls.Add(this.BigText);
			this.DockPadding.All = 8;
			this.Name = "ErrorBox";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "ErrorBox";
			this.TopMost = true;
			this.ResumeLayout(false);
		}

        private System.ComponentModel.Container components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		private ErrorBox(Exception e)
        {
			InitializeComponent();

			Text					= CaptionString;
			BigText.Text		= BigString;
			HeaderText.Text	= HeaderString;
			AdviceText.Text	= AdviceString;
			OkButton.Text		= OkString;
			MessageText.Text	= e.Message;
			// A multiline TextBox breaks lines only on "\r\n", so bare "\n" in stack traces is
			// converted first.
			DetailsText.Text = addStringCarriageReturns(e.ToString());
		}

		public static void Show(Exception e)
		{
			ErrorBox box = new ErrorBox(e);

			Cursor.Show();
			box.ShowDialog();
			// A form shown with ShowDialog is not disposed on close, so it is released here.
			box.Dispose();
		}

		public static void Show(string message)
		{
			Show(new SmartException(message));
		}

		/// <summary>
		/// Example: "a\nb" becomes "a\r\nb"; "a\r\nb" and all other characters are copied unchanged.
		/// </summary>
		private string addStringCarriageReturns(string s)
		{
			StringBuilder buf = new StringBuilder();

			foreach (char c in s)
			{
				// The buf.Length check guards the lookback when the text starts with '\n'.
				if (c == '\n' && (buf.Length == 0 || buf[buf.Length - 1] != '\r'))
				{
					buf.Append("\r\n");
				}
				else
				{
					buf.Append(c);
				}
			}

			return buf.ToString();
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
