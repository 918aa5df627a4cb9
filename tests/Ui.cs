/*
 * Test helpers that open files in the main window and find controls by name. They click toolbar
 * items, select list entries and answer dialogs from timers. The timer helpers let a test queue
 * reactions before a click that blocks in a modal dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BoardstxtEditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the program's windows as a user would, and the files the tests use.</summary>
internal static class Ui
{
    /// <summary>
    /// The fixture has a header line and a comment inside the uno block. Uno has a description, a
    /// custom parameter and profile parameters. Diecimila is the duplicate-name target, mega starts
    /// disabled, and other has no picture. Lines end with "\n".
    /// </summary>
    public const string BoardsFile =
        "# @itemType@=board\n" +
        "# Boards of the test\n" +
        "\n" +
        "uno.name=Arduino Uno\n" +
        "uno.@description@=The usual board.\\nSecond line.\n" +
        "uno.upload.protocol=arduino\n" +
        "uno.upload.maximum_size=32256\n" +
        "uno.upload.speed=115200\n" +
        "# fuses follow\n" +
        "uno.bootloader.low_fuses=0xff\n" +
        "uno.bootloader.high_fuses=0xde\n" +
        "uno.build.mcu=atmega328p\n" +
        "uno.build.f_cpu=16000000L\n" +
        "uno.build.core=arduino\n" +
        "uno.custom.thing=1\n" +
        "\n" +
        "diecimila.name=Arduino Diecimila\n" +
        "diecimila.build.mcu=atmega168\n" +
        "\n" +
        "# @disabled@ mega.name=Arduino Mega\n" +
        "# @disabled@ mega.build.mcu=atmega2560\n" +
        "\n" +
        "other.name=Something else\n" +
        "other.build.mcu=foo\n";

    static Ui()
    {
        // Lets exceptions in event handlers fail the test instead of opening the thread-exception
        // dialog. The static constructor runs before Open creates any window, which this setting
        // requires.
        Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
    }

    /// <summary>Writes text to a new file in a new folder and returns its path.</summary>
    public static string WriteFile(string name, string text)
    {
        // A fresh folder for each call, so repeated names such as "saved.txt" never collide.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    public static bdEditorMainForm Open(string text, string name = "boards.txt")
    {
        bdEditorMainForm form = new bdEditorMainForm("", "");
        form.Show();
        form.openFile(WriteFile(name, text));
        return form;
    }

    /// <summary>Runs act on the first visible form of that type once the code shows it.</summary>
    public static Timer WhenShown(string typeName, Action<Form> act)
    {
        // A Windows Forms timer ticks on the UI thread, and it also ticks inside a modal dialog's
        // loop, which is how it can reach dialogs opened by a blocking click.
        Timer timer = new Timer();
        timer.Interval = 50;
        timer.Tick += (s, e) =>
        {
            // Matched by type name, so the library's own MessageBoxForm can be found without
            // referencing its type.
            Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == typeName && x.Visible);
            if (f == null)
                return;
            // Disposed before act runs: act may open another modal dialog, during which this timer
            // would otherwise tick again.
            timer.Dispose();
            act(f);
        };
        timer.Start();
        // Returned so a caller can stop waiting if the form never appears.
        return timer;
    }

    public static Timer WhenShown<T>(Action<T> act) where T : Form
    {
        return WhenShown(typeof(T).Name, f => act((T)f));
    }

    /// <summary>Answers the next message box, handing its text to seen.</summary>
    public static Timer AnswerMessage(DialogResult answer, Action<string> seen = null)
    {
        return WhenShown("MessageBoxForm", box =>
        {
            if (seen != null)
                seen((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
            // Setting DialogResult closes the modal box and returns that answer to its caller.
            box.DialogResult = answer;
        });
    }

    public static void Click(Form form, string text)
    {
        ToolStrip strip = form.Controls.OfType<ToolStrip>().First();
        // Only the first ToolStrip directly on the form is searched. First throws if no item has
        // that exact text.
        strip.Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
    }

    public static T Get<T>(Form form, string name) where T : Control
    {
        // Searches nested controls. Single throws if the name matches no control or several.
        return (T)form.Controls.Find(name, true).Single();
    }

    public static string[] Items(Form form, string listName)
    {
        return Get<ListBox>(form, listName).Items.Cast<object>().Select(i => i.ToString()).ToArray();
    }

    public static void Select(Form form, string listName, params string[] names)
    {
        ListBox lb = Get<ListBox>(form, listName);
        string[] shown = Items(form, listName);
        // Focus moves to the list first, as it would with a user's click.
        form.ActiveControl = lb;
        lb.ClearSelected();
        foreach (string n in names)
            lb.SetSelected(Array.IndexOf(shown, n), true);
    }

    /// <summary>Saves the window's file under a new name and returns what was written.</summary>
    public static string Save(bdEditorMainForm form)
    {
        string path = WriteFile("saved.txt", "");
        Assert.True(form.saveFile(path));
        return File.ReadAllText(path);
    }
}
