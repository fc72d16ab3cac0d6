using System;
using UnityEngine;

/// <summary>
/// The console host: loads the scene named on the command line (default start) and runs the
/// commands read from standard input, one per line, until the input ends.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Host.Start(args.Length > 0 ? args[0] : "start");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { Host.Execute(line); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
        }
        return 0;
    }
}
