/*
 * Builds the scene, runs one frame, then reads standard input line by line until it ends. Each
 * line is split on spaces, and Run dispatches on the first word to the matching Scene method. A
 * bad number, an unknown key or command, or a missing argument prints the usage line, and the loop
 * goes on.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds the scene, opens the start screen, then runs each command read from standard
/// input until its end.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var scene = new Scene();
        Engine.RunFrame(Scene.FrameTime);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so runs of spaces count as one and a blank line gives no
            // words and is skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                Run(scene, words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Only these three exception types are caught: FormatException from a bad number,
                // ArgumentException from an unknown key name or command, and
                // IndexOutOfRangeException from a missing argument. Any other exception leaves
                // Main.
                Console.WriteLine("Usage: wait SECONDS | key LeftArrow|DownArrow|RightArrow|Keypad0 | touch X Y | click NAME | slider VALUE | show");
            }
        }
    }

    static float Number(string word)
    {
        // The invariant culture reads a dot as the decimal point whatever the machine's locale, so
        // "0.5" is always one half.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Run(Scene scene, string[] words)
    {
        switch (words[0])
        {
            case "wait":
                scene.Wait(Number(words[1]));
                break;
            case "key":
                scene.Key(Enum.Parse<KeyCode>(words[1]));
                break;
            case "touch":
                scene.Touch(Number(words[1]), Number(words[2]));
                break;
            case "click":
                // The name is every word after "click", joined again with single spaces, so names
                // that contain spaces can be clicked.
                string name = string.Join(" ", words, 1, words.Length - 1);
                if (!scene.Click(name)) Console.WriteLine("No control named " + name + " is shown");
                break;
            case "slider":
                scene.MoveSlider(Number(words[1]));
                break;
            case "show":
                Console.Write(scene.Show());
                break;
            default:
                // The catch in Main turns this into the usage line.
                throw new ArgumentException(words[0]);
        }
    }
}
