using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Host
{
    /// <summary>
    /// The start: plays Unity's part. It loads the first scene, then runs frames in real time (about 30 a
    /// second) and, between frames, takes the player's typed commands from standard input until `quit`.
    /// An optional argument names the platform the engine reports (`Android`): the phone build's run.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            if (args.Length > 0)
            {
                UnityEngine.Headless.Engine.Platform = (UnityEngine.RuntimePlatform)Enum.Parse(typeof(UnityEngine.RuntimePlatform), args[0], true);
            }
            // The stand-in title keeps its accounts beside the PlayerPrefs, so the device's account
            // is there again on the next start, as PlayFab's would be.
            PlayFab.Headless.PlayFabTitle.StatePath = Path.Combine(Path.GetDirectoryName(UnityEngine.Headless.Engine.PlayerPrefsPath), "PlayFab.json");
            Session session = new Session { RealTime = true };
            session.Start();
            while (!session.Ended)
            {
                string line;
                while (!session.Ended && lines.TryTake(out line))
                {
                    string output = session.Execute(line);
                    if (output.Length > 0)
                    {
                        Console.WriteLine(output);
                    }
                }
                if (lines.IsCompleted)
                {
                    session.Quit();
                    break;
                }
                session.Frame();
            }
            return 0;
        }
    }
}
