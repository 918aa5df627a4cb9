/// <summary>A single line of a boards file.</summary>
public class BoardFileLine
{
    /// <summary>The board ID on this line. If this is null, this is a comment line.</summary>
    private string boardID_;
    /// <summary>The board's parameter. Will be null for comment lines and name/description lines.</summary>
    private string parameter_;
    /// <summary>The value of the parameter. Will be null for comment lines and name/description lines.</summary>
    private string value_;
    /// <summary>The comment on this line.</summary>
    private string comment_;
    /// <summary>Is this line disabled?</summary>
    private bool isDisabled_;

    /// <summary>Convenient 'backpointer' to the original line number (if known).</summary>
    private int lineNo_;

    /// <summary>Copy constructor.</summary>
    public BoardFileLine(BoardFileLine bflOther)
    {
        // Strings are immutable and the setters replace them, so sharing the references still
        // gives an independent line.
        boardID_ = bflOther.boardID_;
        parameter_ = bflOther.parameter_;
        value_ = bflOther.value_;
        comment_ = bflOther.comment_;
        isDisabled_ = bflOther.isDisabled_;
        // The line number is kept, so a copied line still points at its source position.
        lineNo_ = bflOther.lineNo_;
    }

    /// <summary>Creates an empty line.</summary>
    public BoardFileLine()
    {
        // A null board ID makes a new line count as a comment line until an ID is assigned.
        boardID_ = null;
        parameter_ = null;
        value_ = null;
        comment_ = null;
        isDisabled_ = false;
        // Zero means unknown here. parseLine sets -1 instead when it has no file context.
        lineNo_ = 0;
    }

    /// <summary>Check if we're a comment-only line (or other dodgy non-parameter line).</summary>
    public bool isComment() => boardID_ == null;

    /// <summary>The board ID part.</summary>
    public string boardID { get { return boardID_; } set { boardID_ = value; } }

    /// <summary>The 'parameter' part.</summary>
    public string parameter { get { return parameter_; } set { parameter_ = value; } }

    /// <summary>The 'value' part.</summary>
    public string value { get { return value_; } set { value_ = value; } }

    /// <summary>The 'comment' part.</summary>
    public string comment { get { return comment_; } set { comment_ = value; } }

    /// <summary>'Disabled' part.</summary>
    public bool isDisabled { get { return isDisabled_; } set { isDisabled_ = value; } }

    /// <summary>Line number in original file (0 => unknown).</summary>
    public int lineNo { get { return lineNo_; } set { lineNo_ = value; } }
}
