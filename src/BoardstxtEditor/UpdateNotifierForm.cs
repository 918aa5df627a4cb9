/*
 * Shows a dialog announcing an available update, with its texts taken from the UpdateChecker
 * passed to the constructor. On load, the headline and the change text are copied from the
 * checker, and the change text is converted to RTF. The download button opens the checker's
 * download path through the shell and closes the form. Each remind-me menu item sets the checker's
 * next reminder date according to the item's Tag, then closes the form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;


namespace BoardstxtEditor
{
	public class UpdateNotifierForm : System.Windows.Forms.Form
	{
		// Points to the UpdateNotifier object that we use to tell us
		// the exact text to display in our rich text box
		//
		protected UpdateChecker checker_;

		private System.Windows.Forms.Label AppIcon;
		private System.Windows.Forms.Label LabelHeadline;
		private System.Windows.Forms.RichTextBox WhatsNewTextBox;
		private System.Windows.Forms.Button DownloadNowButton;
		private System.Windows.Forms.Label label1;
		private wyDay.Controls.SplitButton RemindmeButton;
		private System.Windows.Forms.ContextMenuStrip RemindMeContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNextTime;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNextWeek;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNeverAgain;
		private System.ComponentModel.IContainer components;

		public UpdateNotifierForm(UpdateChecker checker)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.checker_ = checker;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateNotifierForm));
            this.AppIcon = new System.Windows.Forms.Label();
            this.LabelHeadline = new System.Windows.Forms.Label();
            this.WhatsNewTextBox = new System.Windows.Forms.RichTextBox();
            this.DownloadNowButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.RemindmeButton = new wyDay.Controls.SplitButton();
            this.RemindMeContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemNextTime = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemNextWeek = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemNeverAgain = new System.Windows.Forms.ToolStripMenuItem();
            this.RemindMeContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // AppIcon
            // 
            this.AppIcon.Image = ((System.Drawing.Image)(resources.GetObject("AppIcon.Image")));
            this.AppIcon.Location = new System.Drawing.Point(12, 13);
            this.AppIcon.Name = "AppIcon";
            this.AppIcon.Size = new System.Drawing.Size(75, 75);
            this.AppIcon.TabIndex = 1;
            // 
            // LabelHeadline
            // 
            this.LabelHeadline.AutoEllipsis = true;
            this.LabelHeadline.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelHeadline.Location = new System.Drawing.Point(105, 13);
            this.LabelHeadline.Name = "LabelHeadline";
            this.LabelHeadline.Size = new System.Drawing.Size(384, 75);
            this.LabelHeadline.TabIndex = 2;
            this.LabelHeadline.Text = "Headline...";
            this.LabelHeadline.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WhatsNewTextBox
            // 
            this.WhatsNewTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.WhatsNewTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.WhatsNewTextBox.Location = new System.Drawing.Point(13, 109);
            this.WhatsNewTextBox.Name = "WhatsNewTextBox";
            this.WhatsNewTextBox.ReadOnly = true;
            this.WhatsNewTextBox.Size = new System.Drawing.Size(485, 132);
            this.WhatsNewTextBox.TabIndex = 3;
            this.WhatsNewTextBox.Text = "whatsnew...";
            // 
            // DownloadNowButton
            // 
            this.DownloadNowButton.AutoSize = true;
            this.DownloadNowButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.DownloadNowButton.FlatAppearance.BorderSize = 0;
            this.DownloadNowButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DownloadNowButton.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DownloadNowButton.Image = ((System.Drawing.Image)(resources.GetObject("DownloadNowButton.Image")));
            this.DownloadNowButton.Location = new System.Drawing.Point(137, 260);
            this.DownloadNowButton.Name = "DownloadNowButton";
            this.DownloadNowButton.Size = new System.Drawing.Size(238, 58);
            this.DownloadNowButton.TabIndex = 4;
            this.DownloadNowButton.UseVisualStyleBackColor = false;
            this.DownloadNowButton.Click += new System.EventHandler(this.DownloadNowButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(233, 326);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 21);
            this.label1.TabIndex = 5;
            this.label1.Text = "- or -";
            // 
            // RemindmeButton
            // 
            this.RemindmeButton.AutoSize = true;
            this.RemindmeButton.ContextMenuStrip = this.RemindMeContextMenuStrip;
            this.RemindmeButton.Location = new System.Drawing.Point(179, 357);
            this.RemindmeButton.Name = "RemindmeButton";
            this.RemindmeButton.Size = new System.Drawing.Size(155, 23);
            this.RemindmeButton.SplitMenuStrip = this.RemindMeContextMenuStrip;
            this.RemindmeButton.TabIndex = 7;
            this.RemindmeButton.Text = "Remind me later...";
            this.RemindmeButton.UseVisualStyleBackColor = true;
            this.RemindmeButton.Click += new System.EventHandler(this.OnRemindMeButtonClick);
            // 
            // RemindMeContextMenuStrip
            // 
            this.RemindMeContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemNextTime,
            this.toolStripMenuItemNextWeek,
            this.toolStripMenuItemNeverAgain});
            this.RemindMeContextMenuStrip.Name = "RemindMeContextMenuStrip";
            this.RemindMeContextMenuStrip.Size = new System.Drawing.Size(138, 70);
            // 
            // toolStripMenuItemNextTime
            // 
            this.toolStripMenuItemNextTime.Name = "toolStripMenuItemNextTime";
            this.toolStripMenuItemNextTime.Size = new System.Drawing.Size(137, 22);
            this.toolStripMenuItemNextTime.Tag = "nt";
            this.toolStripMenuItemNextTime.Text = "Next time";
            this.toolStripMenuItemNextTime.Click += new System.EventHandler(this.OnRemindMeMenuClick);
            // 
            // toolStripMenuItemNextWeek
            // 
            this.toolStripMenuItemNextWeek.Name = "toolStripMenuItemNextWeek";
            this.toolStripMenuItemNextWeek.Size = new System.Drawing.Size(137, 22);
            this.toolStripMenuItemNextWeek.Tag = "nw";
            this.toolStripMenuItemNextWeek.Text = "Next week";
            this.toolStripMenuItemNextWeek.Click += new System.EventHandler(this.OnRemindMeMenuClick);
            // 
            // toolStripMenuItemNeverAgain
            // 
            this.toolStripMenuItemNeverAgain.Name = "toolStripMenuItemNeverAgain";
            this.toolStripMenuItemNeverAgain.Size = new System.Drawing.Size(137, 22);
            this.toolStripMenuItemNeverAgain.Tag = "na";
            this.toolStripMenuItemNeverAgain.Text = "Never again";
            this.toolStripMenuItemNeverAgain.Click += new System.EventHandler(this.OnRemindMeMenuClick);
            // 
            // UpdateNotifierForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 392);
            this.ControlBox = false;
            this.Controls.Add(this.RemindmeButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DownloadNowButton);
            this.Controls.Add(this.WhatsNewTextBox);
            this.Controls.Add(this.LabelHeadline);
            this.Controls.Add(this.AppIcon);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateNotifierForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "New version available";
            this.Load += new System.EventHandler(this.OnLoad);
            this.RemindMeContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		///  Fills the headline and the what's new text when the form is loaded
		/// <param name="sender"></param>
		/// <param name="e"></param>
		///
		/// </summary>
		private void OnLoad(object sender, System.EventArgs e)
		{
			UpdateChecker u = this.checker_;
			// The checker is only read here on load, so a form built with null fails when shown,
			// not when constructed.
			if (u == null)
			{
				throw new ArgumentNullException( "UpdateNotifierForm: 'checker' object not set ");
			}
			// Display the title and whatsnew text
			this.LabelHeadline.Text = u.headlineText;
			// The change text is escaped and wrapped as an RTF group; each literal backslash-n
			// sequence becomes an RTF paragraph break.
			string rich = "{\\rtf1 " + this.checker_.whatsNewText.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}") + " }";
            // After escaping, each backslash is doubled, so a backslash-n appears as two
            // backslashes plus n. For example, Fixes\nMore becomes {\rtf1 Fixes\par More }.
            rich = rich.Replace(@"\\n", @"\par ");
			this.WhatsNewTextBox.Rtf = rich;
		}

		private void DownloadNowButton_Click (object sender, System.EventArgs e)
		{
			ProcessStartInfo proc = new ProcessStartInfo();
			proc.Verb = "open";
			proc.FileName = this.checker_.appDownloadPath;
			// With shell execute, ErrorDialog makes the shell report a launch failure to the user
			// itself. The exception is then ignored, and the form closes either way.
			proc.ErrorDialog = true;
			proc.UseShellExecute = true;
			try
			{
				Process.Start(proc);
			}
			catch (Exception)
			{
			}
			this.Close();
		}

		private void OnRemindMeMenuClick(object sender, System.EventArgs e)
		{
			// The Tag codes are set in InitializeComponent. This handler is attached only to the
			// three menu items, so the cast holds.
			string act = ((ToolStripMenuItem)sender).Tag.ToString();
			// For nt, nextReminderDate is left unchanged.
			if (act != "nt") // if not "Next time"
			{
				if (act == "na") // "Never again"
				{
					// A distant date effectively suppresses further reminders.
					DateTime reminder = new DateTime(2100, 12 ,31);
					checker_.nextReminderDate = reminder;
				}
				else // "next week"
									if (act == "nw") // "Next week"
				{
					DateTime newDate = System.DateTime.Now;
					DateTime reminder = newDate.AddDays(7);
					checker_.nextReminderDate = reminder;
				}
			}
			// Else do nothing and the default date will be fine. (NextTime)
			Close();
		}

		private void OnRemindMeButtonClick(object sender, System.EventArgs e)
		{
			SendKeys.Send("{Down}");  // Just to make juicy button :-)
		}
	}
}
