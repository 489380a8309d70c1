// The host's part: starts the engine stand-in at the lobby and reads typed commands from standard
// input (see README). No game rule lives here.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Install();
            var commands = new Commands(Console.Out);
            commands.Start(args.Length > 0 ? args[0] : "LobbyScene");
            Console.WriteLine("Commands: buttons, click NAME, type NAME TEXT, tap X Y, rtap X Y, drag X1 Y1 X2 Y2 ..., pan X1 Y1 X2 Y2, zoom D, camera, wait SECONDS, board, lobby, stages, texts, scene, editor, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                Console.WriteLine("> " + line);
                commands.Run(line);
            }
            commands.Quit();
        }
    }
}
