// Does the part of Unity's player start-up: opens a scene, then plays input commands read from stdin.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "planner")
        {
            Host.BuildPlanner();
        }
        else if (args.Length > 1 && args[0] == "level")
        {
            Host.BuildLevel(int.Parse(args[1]));
        }
        else
        {
            Host.BuildGame(args.Length > 1 ? int.Parse(args[1]) : 1);
        }
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string output = Host.Run(line);
            if (output.Length > 0)
            {
                Console.WriteLine(output);
            }
        }
    }
}
