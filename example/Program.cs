using System;
using System.IO;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game: dotnet run --project example [-- [--data DIR] [--remote DIR] [--scene NAME] [COMMANDS-FILE]].
    /// Saves go to DIR (default ~/.childpaint); the remote hosts answer from --remote's folder or are unreachable.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".childpaint");
            string remote = null, scene = "HomeScene", file = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--remote") remote = args[++i];
                else if (args[i] == "--scene") scene = args[++i];
                else file = args[i];
            }
            TextReader input = file != null ? new StreamReader(file) : Console.In;
            var player = new Player(Console.Out);
            Game.Setup(data, remote);
            Host.LoadScene(scene);
            Host.Frame();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!player.Run(line)) break;
            }
            return 0;
        }
    }
}
