using System.Collections;

// Simple class for sorting the different PinoutImage objects
public class PinoutImageComparer : IComparer
{
	/// <summary>
	/// Orders images by their ToString text, ignoring case; both arguments must be PinoutImage or
	/// the casts throw.
	/// </summary>
	int IComparer.Compare(object x, object y)
	{
		BoardstxtEditor.PinoutImage xi = (BoardstxtEditor.PinoutImage)x;
		BoardstxtEditor.PinoutImage yi = (BoardstxtEditor.PinoutImage)y;
		CaseInsensitiveComparer c = new CaseInsensitiveComparer();
		return c.Compare(xi.ToString(), yi.ToString());
	}
}
