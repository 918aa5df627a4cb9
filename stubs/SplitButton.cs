// Stand-in for the outside wyDay SplitButton control, which no package registry serves: a plain
// Button that drops its SplitMenuStrip down under itself when Down is pressed on it.
using System.Drawing;
using System.Windows.Forms;

namespace wyDay.Controls
{
    public class SplitButton : Button
    {
        public ContextMenuStrip SplitMenuStrip { get; set; }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && SplitMenuStrip != null)
            {
                SplitMenuStrip.Show(this, new Point(0, Height));
            }
            base.OnKeyDown(e);
        }
    }
}
