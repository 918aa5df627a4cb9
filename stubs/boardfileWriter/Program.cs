// Stand-in for the maker's boardfileWriter helper, which can't be had: called as
// boardfileWriter /d "temp file" "destination", it puts the temp file in the destination's place
// and deletes the temp file.
using System;
using System.IO;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 3 || args[0] != "/d")
        {
            Console.Error.WriteLine("usage: boardfileWriter /d \"temp file\" \"destination\"");
            return 2;
        }
        try
        {
            // Copied beside the destination first, so that the replace is one rename.
            string beside = args[2] + ".new";
            File.Copy(args[1], beside, true);
            File.Replace(beside, args[2], null);
            File.Delete(args[1]);
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            return 1;
        }
    }
}
