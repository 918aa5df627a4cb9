namespace BoardstxtEditor
{
    partial class AboutDialog
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Disposing of the used components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
            this.AppIcon = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.AppInfoLabel = new System.Windows.Forms.Label();
            this.AppNameLabel = new System.Windows.Forms.Label();
            this.AppDesc = new System.Windows.Forms.Label();
            this.whiteBox = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // AppIcon
            //
            this.AppIcon.Image = ((System.Drawing.Image)(resources.GetObject("AppIcon.Image")));
            this.AppIcon.Location = new System.Drawing.Point(12, 84);
            this.AppIcon.Name = "AppIcon";
            this.AppIcon.Size = new System.Drawing.Size(75, 145);
            this.AppIcon.TabIndex = 0;
            //
            // button1
            //
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(177, 232);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 27);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            //
            // AppInfoLabel
            //
            this.AppInfoLabel.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AppInfoLabel.Location = new System.Drawing.Point(99, 84);
            this.AppInfoLabel.Name = "AppInfoLabel";
            this.AppInfoLabel.Size = new System.Drawing.Size(280, 145);
            this.AppInfoLabel.TabIndex = 2;
            this.AppInfoLabel.Text = "AppInfo...";
            this.AppInfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // AppNameLabel
            //
            this.AppNameLabel.AutoSize = true;
            this.AppNameLabel.BackColor = System.Drawing.SystemColors.Window;
            this.AppNameLabel.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.AppNameLabel.ForeColor = System.Drawing.Color.FromArgb(0, 51, 153);
            this.AppNameLabel.Location = new System.Drawing.Point(12, 2);
            this.AppNameLabel.Name = "AppNameLabel";
            this.AppNameLabel.Size = new System.Drawing.Size(89, 21);
            this.AppNameLabel.TabIndex = 3;
            this.AppNameLabel.Text = "AppName...";
            //
            // AppDesc
            //
            this.AppDesc.AutoEllipsis = true;
            this.AppDesc.BackColor = System.Drawing.SystemColors.Window;
            this.AppDesc.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.AppDesc.ForeColor = System.Drawing.SystemColors.WindowText;
            this.AppDesc.Location = new System.Drawing.Point(12, 30);
            this.AppDesc.Name = "AppDesc";
            this.AppDesc.Size = new System.Drawing.Size(404, 54);
            this.AppDesc.TabIndex = 4;
            this.AppDesc.Text = "AppDesc...";
            this.AppDesc.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // whiteBox
            //
            this.whiteBox.BackColor = System.Drawing.SystemColors.Window;
            this.whiteBox.Location = new System.Drawing.Point(0, 0);
            this.whiteBox.Name = "whiteBox";
            this.whiteBox.Size = new System.Drawing.Size(428, 84);
            this.whiteBox.TabIndex = 5;
            //
            // AboutDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(428, 268);
            this.Controls.Add(this.AppDesc);
            this.Controls.Add(this.AppNameLabel);
            this.Controls.Add(this.AppInfoLabel);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.AppIcon);
            this.Controls.Add(this.whiteBox);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.Load += new System.EventHandler(this.OnAboutFormLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label AppIcon;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label AppInfoLabel;
        private System.Windows.Forms.Label AppNameLabel;
        private System.Windows.Forms.Label AppDesc;
        private System.Windows.Forms.Label whiteBox;
    }
}
