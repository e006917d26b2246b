using System;
using System.IO;
using Example;
using UnityEngine;

namespace Tests
{
    /// <summary>Starts the game as the start program does, with fresh saves, and plays commands.</summary>
    public static class Play
    {
        public static readonly StringWriter Output = new StringWriter();
        public static readonly Player Player = new Player(Output);
        public static string Data { get; private set; }

        /// <summary>Fresh engine and saves; remote, when given, is the folder that answers the remote hosts.</summary>
        public static void Start(string scene, string remote = null)
        {
            Data = Path.Combine(Path.GetTempPath(), "childpaint-test-" + Guid.NewGuid().ToString("N"));
            Output.GetStringBuilder().Clear();
            Umeng.Analytics.Calls.Clear();
            AdsManager.Calls.Clear();
            Game.Setup(Data, remote);
            // A new run of the program: the scripts' statics start afresh.
            ChildPaintGame.Config.sharedConfig = new ChildPaintGame.Config();
            JigsawPro.Config.sharedConfig = new JigsawPro.Config();
            ChildPaintGame.SoundManager.isSoundOn = true;
            ChildPaintGame.HomeController.started = false;
            AdsManager.TestRewardsVideos = false;

            Host.RethrowExceptions = true;
            Host.LoadScene(scene);
            Host.Frame();
        }

        public static void Run(params string[] commands)
        {
            foreach (string command in commands) Player.Run(command);
        }
    }
}
