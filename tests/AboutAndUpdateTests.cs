/*
 * UI tests for the About dialog and the update notice. They open the main form and hook dialogs as
 * they appear through the Ui helper. For the notice, a local HTTP listener serves a stub reply,
 * and the program's registry key is cleared before and after so earlier answers don't carry over.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BoardstxtEditor;
using Microsoft.Win32;
using Xunit;

public class AboutAndUpdateTests
{
    [Fact]
    public void AboutShowsNameDescriptionAndVersion()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        string text = null;
        Ui.WhenShown<AboutDialog>(about =>
        {
            // The three label texts are joined with | so one string can be checked for both order
            // and content.
            text = string.Join("|", new[] { "AppNameLabel", "AppDesc", "AppInfoLabel" }.Select(n => Ui.Get<Label>(about, n).Text));
            about.Close();
        });
        Ui.Click(form, "About");
        Assert.StartsWith("Boards File Editor|An editor for boards.txt-style files", text);
        Assert.Contains("|Version 1.0.0.0\r\n", text);
    }

    /// <summary>
    /// Starts the program and returns the headline of the update notice it shows, answered with
    /// the remind-me menu item of that tag, or null when it shows none.
    /// </summary>
    static string StartAndAnswerNotice(string tag)
    {
        string headline = null;
        // The hook answers the notice with the remind-me menu item whose Tag equals tag; Single
        // throws if no item, or more than one, matches.
        System.Windows.Forms.Timer waiting = Ui.WhenShown<UpdateNotifierForm>(notice =>
        {
            headline = Ui.Get<Label>(notice, "LabelHeadline").Text + "|" + Ui.Get<RichTextBox>(notice, "WhatsNewTextBox").Text.TrimEnd();
            Ui.Get<wyDay.Controls.SplitButton>(notice, "RemindmeButton").SplitMenuStrip.Items
                .Cast<ToolStripItem>().Single(i => (string)i.Tag == tag).PerformClick();
        });
        // Creating the form starts the update check without showing the window.
        new bdEditorMainForm("", "");
        Stopwatch sw = Stopwatch.StartNew();
        // Messages are pumped so the timer and the notice can run; after 4 seconds with no notice,
        // headline stays null.
        while (headline == null && sw.Elapsed < TimeSpan.FromSeconds(4))
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        // Disposing the returned timer stops waiting for the notice.
        waiting.Dispose();
        return headline;
    }

    [Fact]
    public void TheUpdateNoticeShowsUntilNeverAgain()
    {
        string regPath = BERes.getString("STR_REG_PATH");
        // With false, a missing key raises no error; deleting the key resets any earlier answer to
        // the notice.
        Registry.CurrentUser.DeleteSubKeyTree(regPath, false);
        HttpListener server = new HttpListener();
        try
        {
            // Before the listener starts, the check gets no reply and no notice appears.
            Assert.Null(StartAndAnswerNotice("nt"));

            byte[] notify = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/notify.txt"));
            server.Prefixes.Add("http://127.0.0.1:8000/");
            server.Start();
            // The callback writes the stub file as the response body.
            server.BeginGetContext(r =>
            {
                HttpListenerContext ctx = server.EndGetContext(r);
                ctx.Response.OutputStream.Write(notify, 0, notify.Length);
                ctx.Response.Close();
            }, null);

            const string notice = "Version 1.1 is available|What is new in version 1.1:\n- Large files open faster.\n- More pinout pictures.";
            // After nt the notice shows again on the next start; after na the next start shows
            // none.
            Assert.Equal(notice, StartAndAnswerNotice("nt"));
            Assert.Equal(notice, StartAndAnswerNotice("na"));
            Assert.Null(StartAndAnswerNotice("nt"));
        }
        finally
        {
            server.Close();
            Registry.CurrentUser.DeleteSubKeyTree(regPath, false);
        }
    }
}
