/*
 * Checks that the pinout picture follows the selected item in either list. The image size shows
 * which picture is loaded. An item with no known picture, or a new file, clears both the picture
 * and the description box.
 */
using System.Drawing;
using System.Windows.Forms;
using BoardstxtEditor;
using Xunit;

public class PinoutTests
{
    [Fact]
    public void TheSelectedItemShowsItsBoardOrMcuPicture()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        PictureBox box = Ui.Get<PictureBox>(form, "PinoutPictureBox");
        Ui.Select(form, "ActiveListBox", "Something else");
        Assert.Null(box.Image);
        Ui.Select(form, "ActiveListBox", "Arduino Diecimila");
        Assert.Equal(new Size(240, 180), box.Image.Size);
        Ui.Select(form, "InactiveListBox", "Arduino Mega");
        Assert.Equal(new Size(260, 180), box.Image.Size);
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        Assert.Equal(new Size(300, 200), box.Image.Size);
        Ui.Click(form, "New");
        Assert.Null(box.Image);
        Assert.Equal("", Ui.Get<TextBox>(form, "DescriptionTextBox").Text);
    }
}
