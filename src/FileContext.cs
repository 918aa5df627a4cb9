/// <summary>A position (file name and line number) within a file.</summary>
public class FileContext
{
    /// <summary>The name of the file this context is in.</summary>
    public string filename;
    /// <summary>The 1-based line number this context is in (zero for none!).</summary>
    public int lineNo;

    /// <summary>simple constructor</summary>
    public FileContext(string fn, int ln)
    {
        filename = fn;
        // The file reader starts this at 0 and increments it before parsing each line, so the
        // first line reports as 1.
        lineNo = ln;
    }

    /// <summary>simple constructor (lineNo = 0)</summary>
    public FileContext(string fn)
    {
        filename = fn;
        lineNo = 0;
    }

    public FileContext()
    {
        filename = null;
        lineNo = 0;
    }

    protected void ctorCommon(string fn, int ln)
    {
        filename = fn;
        lineNo = ln;
    }
}
