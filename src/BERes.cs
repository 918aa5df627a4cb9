using System;
using System.Resources;
using System.Reflection;
using System.Diagnostics;

/// <summary>
/// Class to access string resources.
/// </summary>
public class BERes
{
    /// <summary>
    /// The internal resource manager.
    /// </summary>
    protected static ResourceManager resMgr_;

    /// <summary>
    /// Handle string resources.
    /// </summary>
    /// <param name="resName">The name of the resource string.</param>
    /// <returns>The 'real' string contents.</returns>
    public static string getString(string resName)
    {
        // first time initialisation
        if (resMgr_ == null)
        {
            // Created on the first lookup. The base name must match the embedded resource's full
            // name, namespace included.
            resMgr_ = new ResourceManager("BoardstxtEditor.bdStrings", Assembly.GetExecutingAssembly());
            if (resMgr_ == null)
            {
                throw new BadImageFormatException();
            }
        }

        // look for the particular resource string
        string resStr = resMgr_.GetString(resName);
        // A missing string stops only debug builds. Otherwise callers get an empty string rather
        // than null.
        if (resStr == null)
        {
            Debug.Fail(string.Format("String with ID \"{0}\" not found in resources", resName));
            resStr = "";
        }

        // return the string
        return resStr;
    }

    /// <summary>Dedicated parameter identifier for 'name'</summary>
    public static string getBdNameParamID()
    {
        // This ID and the description ID are compared both when reading and when writing board
        // files, so they must match the file format exactly.
        return "name";
    }

    /// <summary>Dedicated parameter identifier for an item's 'description'</summary>
    public static string getBdDescParamID()
    {
        return "@description@";
    }

    /// <summary>Returns the app name.</summary>
    public static string getAppName()
    {
        return getString("STR_APP_NAME");
    }

}
