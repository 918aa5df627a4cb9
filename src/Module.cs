using System;
using BoardstxtEditor;

#pragma warning disable 108,114

/// <summary>
/// Base Module class.
/// </summary>
class Module
{
    /// <summary>
    /// Entry point for the application, just dispatches to the real main program in the other class.
    /// </summary>
    [STAThread]
    internal static int Main(string[] args)
    {
        // This is boilerplate for most apps
        System.Windows.Forms.Application.EnableVisualStyles();
        // This must run before the first window is created, so it stays ahead of the form
        // construction.
        System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

        // called with cmdLine empty - this means 'new file' (which is bit special!)
        string fileName = "";
        string boardInUse = "";
        bdEditorMainForm mainForm = new bdEditorMainForm(fileName, boardInUse);

        // run the app
        System.Windows.Forms.Application.Run(mainForm);

        return 0;
    }


    /// <summary>
    /// Compare the two given definition sets and return 0 if they're the same...
    /// </summary>
    /// <returns>0 if equal</returns>
    internal static int compareBoards(Board a, Board b)
    {
        // A null board sorts before any non-null one, and two nulls compare equal.
        if (a == null) { return b != null ? -1 : 0; }
        if (b == null) { return 1; }
        // Otherwise boards are ordered by ascending sortOrder.
        return a.sortOrder - b.sortOrder;
    }

    /// <summary>Returns the given string (or null).</summary>
    internal static string safeStringCopy(string s)
    {
        if (s == null) { return null; }
        return s;
    }

}
