// The start: plays the Unity player's part. It registers the game's scenes, loads the intro and
// takes the player's actions as typed commands, one a line, until the input ends or the game quits.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Player player = new Player(Console.Out);
        Engine.LoadScene(Scenes.Intro);
        Console.WriteLine("Commands: wait S, look NAME, away, click, basket, reverse, rim, backboard F, send PATH METHOD, quit, show");
        string line;
        while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            player.Execute(line);
        }
        // The input's end closes the game as closing the Unity player does, with time for the quit handlers.
        if (!Engine.HasQuit)
        {
            Application.Quit();
            Engine.Run(0.2f);
        }
    }
}
