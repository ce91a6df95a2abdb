// The short example that does Unity's part: loads scene "Main", runs the player loop in real time and
// reads one command a line on stdin:
//   click NAME | type NAME TEXT | show [NAME] | scene NAME | wait SECONDS | quit
// NAME is an object's name or the end of its path (a/b/c); for type, the first word names the field.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        BlockingCollection<string> commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        PlayerLoop.LoadScene("Main");
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        double waitUntil = 0;
        while (true)
        {
            Thread.Sleep(16);
            double t = clock.Elapsed.TotalSeconds;
            PlayerLoop.Step((float)(t - last));
            last = t;
            string command;
            if (t < waitUntil || !commands.TryTake(out command)) continue;
            string[] parts = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            string name = parts.Length > 1 ? parts[1].Trim() : null;
            switch (parts[0])
            {
                case "click":
                    if (!PlayerLoop.Click(name)) Console.WriteLine("no " + name);
                    break;
                case "type":
                    string[] field = (name ?? string.Empty).Split(new[] { ' ' }, 2);
                    if (!PlayerLoop.TypeText(field[0], field.Length > 1 ? field[1] : string.Empty)) Console.WriteLine("no " + field[0]);
                    break;
                case "show":
                    foreach (string shown in PlayerLoop.Show(name)) Console.WriteLine(shown);
                    Console.WriteLine("--");
                    break;
                case "scene":
                    PlayerLoop.LoadScene(name);
                    break;
                case "wait":
                    waitUntil = t + double.Parse(name, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "quit":
                    PlayerLoop.Quit();
                    return;
                default:
                    Console.WriteLine("commands: click NAME | type NAME TEXT | show [NAME] | scene NAME | wait SECONDS | quit");
                    break;
            }
        }
    }
}
