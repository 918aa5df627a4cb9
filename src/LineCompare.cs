/*
 * Holds one board file line, stored once by the constructor, and tests other lines against it.
 */
#region Using statements

using BoardstxtEditor;

#endregion

/// <summary>
/// Compares two board file lines by board ID and parameter.
/// </summary>
internal struct LineCompare
{
    private BoardFileLine bflThis_;
    public LineCompare(BoardFileLine bflThis)
    {
        bflThis_ = bflThis;
    }

    public bool isSameLine(BoardFileLine bflOther)
    {
        // A comment on either side makes the lines differ, even when both are identical comments.
        if (bflOther.isComment() || bflThis_.isComment())
            return false;

        return bflOther.boardID == bflThis_.boardID &&
            bflOther.parameter == bflThis_.parameter;
    }
}
