// The start: does the Unity player's part. Opens the Login scene, runs frames and ends when the game loads its next scene.
using System;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Engine.RegisterScene("Login", LoginScene.Build);
        Engine.OpenScene("Login");
        for (int frame = 0; frame < 2000 && Engine.SceneName == "Login"; frame++)
        {
            Engine.Frame();
        }
        Console.WriteLine("Scene loaded: " + Engine.SceneName);
        return Engine.SceneName == "Login" ? 1 : 0;
    }
}
