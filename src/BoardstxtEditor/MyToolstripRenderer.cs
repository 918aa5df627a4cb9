/*
 * Renders tool strips in the professional style without drawing a border.
 */
using System.Windows.Forms;

namespace BoardstxtEditor
{
	public class myToolstripRenderer : ToolStripProfessionalRenderer
	{
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
		}
	}
}
