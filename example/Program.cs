// The start: loads the plug-in as BepInEx would, with its config file in BepInEx/config under the
// current folder, and plays the local player from commands on standard input, one a line.
using System;
using UnityEngine;

var host = new Host();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (words.Length > 0 ? words[0] : "")
        {
            case "manual":
                host.Player.StartManual();
                break;
            case "frames" when words.Length == 2:
                host.Frames(int.Parse(words[1]));
                Console.WriteLine(host.Status());
                break;
            case "press" when words.Length == 2:
                host.Press(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "set" when words.Length == 3:
                host.Set(words[1], words[2]);
                break;
            case "destroy":
                host.Destroy();
                break;
            default:
                Console.WriteLine($"skipped '{line}': manual, frames N, press KEY, set KEY VALUE or destroy");
                break;
        }
    }
    catch (Exception e) when (e is FormatException || e is ArgumentException)
    {
        Console.WriteLine($"skipped '{line}': {e.Message}");
    }
}
