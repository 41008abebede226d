// The start: loads the game scene, or the popins demo scene with "popins", then reads one command a
// line until the end of input or until the game quits, printing the screen after each.
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] pArgs)
    {
        ExampleScene lScene = pArgs.Length > 0 && pArgs[0] == "popins" ? new PopinsScene() : new GameScene();
        Console.WriteLine(lScene.Load());
        string lLine;
        while (!Host.quit && (lLine = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + lLine);
            Console.WriteLine(lScene.Command(lLine));
        }
        if (Host.quit)
        {
            Console.WriteLine("The application quit.");
        }
    }
}
