/*
 * About box whose designer placeholder texts are replaced from string resources when the form's
 * Load event fires; a missing resource shows as an empty string.
 */
using System;
using System.Windows.Forms;

namespace BoardstxtEditor
{
    /// <summary>
    /// Description of AboutDialog.
    /// </summary>
    public partial class AboutDialog : Form
    {
        public AboutDialog()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
        }

        void OnAboutFormLoad(object sender, EventArgs e)
        {
            AppNameLabel.Text = BERes.getString("STR_APP_NAME");
            AppDesc.Text = BERes.getString("STR_APP_DESCR");
            AppInfoLabel.Text = string.Format(
                "Version {0}\r\n\r\n{1}\r\n\r\n{2}",
                BERes.getString("STR_APP_VERSION"),
                "(c) 2013 Privivio Velbelio",
                BERes.getString("STR_APP_FREEWARE")
                );
        }
    }
}
