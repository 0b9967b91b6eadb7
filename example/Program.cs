// The start: the host's part of the Unity player. It builds the scenes that the editor would hold,
// loads LoginScene, and turns typed lines into frames, clicks, key presses and typing.
//
//   dotnet run --project example [-- --data FOLDER]
//
// FOLDER is this device's persistent data folder (PlayerPrefs.txt, cached files); each folder is its
// own device.
using System;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data")
                Application.persistentDataPath = args[i + 1];
        }
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scenes.Register();
        EngineHost.Start("LoginScene");
        Console.WriteLine(Commands.Prompt);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!Commands.Run(line))
                break;
            Console.WriteLine(Commands.Prompt);
        }
        PlayerPrefs.Save();
    }
}
