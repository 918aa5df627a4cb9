/*
 * Checks that saving over a read-only file returns at once and is finished by boardfileWriter.exe,
 * which gives the same bytes as a direct save. If that program is missing, the save fails with its
 * message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BoardstxtEditor;
using Xunit;

/// <summary>Needs a user without root's right to write read-only files (see README).</summary>
public class ReadOnlySaveTests
{
    [Fact]
    public void SavingOverAReadOnlyFileGoesThroughTheBoardfileWriter()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        string path = Ui.WriteFile("readonly.txt", "old\n");
        File.SetAttributes(path, FileAttributes.ReadOnly);
        Assert.True(form.saveFile(path));
        Stopwatch sw = Stopwatch.StartNew();
        // The external writer finishes after saveFile returns, so the test polls for up to 10
        // seconds.
        while (File.ReadAllText(path) == "old\n" && sw.Elapsed < TimeSpan.FromSeconds(10))
            Thread.Sleep(50);
        Assert.StartsWith("# @itemType@=board\n", File.ReadAllText(path));
        string direct = Ui.WriteFile("direct.txt", "");
        Assert.True(form.saveFile(direct));
        Assert.Equal(File.ReadAllBytes(direct), File.ReadAllBytes(path));

        string writer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "boardfileWriter.exe");
        // Marked read-only again, so the next save needs the writer.
        File.SetAttributes(path, FileAttributes.ReadOnly);
        // Hiding the writer makes the save take its not-found path; the finally block puts it back
        // for later runs.
        File.Move(writer, writer + ".away");
        try
        {
            string message = null;
            Ui.AnswerMessage(DialogResult.OK, m => message = m);
            Assert.False(form.saveFile(path));
            Assert.Equal(BERes.getString("STR_BFWRITER_NOT_FOUND"), message);
        }
        finally
        {
            File.Move(writer + ".away", writer);
        }
    }
}
