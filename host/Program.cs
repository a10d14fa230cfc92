// The start: runs the game on a data folder (the first argument, else ./save) and reads commands
// from standard input, printing what the screen shows after each.
using System;
using System.IO;

static class Program
{
    static void Main(string[] args)
    {
        Host.Start(Path.GetFullPath(args.Length > 0 ? args[0] : "save"));
        Console.Write(Host.Show());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.Write(Host.Do(line));
        }
        UnityEngine.PlayerPrefs.Save();
    }
}
