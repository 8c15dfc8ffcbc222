// The start: plays the host for one of the client's scenes against the server stand-ins.
//   dotnet run --project examples/Scene -- [--scene collab|editor|environment|model|options|tutorial|mechanisms]
//     [--host 127.0.0.1] [--port 6502] [--name Alice] [--say hello] [--web 127.0.0.1:6580] [--asset 1] [--frames 500]
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        string Scene = "collab", Host = "127.0.0.1", Name = "User", Say = null, Web = "127.0.0.1:6580";
        int Port = 6502, Frames = 500, Asset = 1;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--scene") Scene = args[i + 1];
            else if (args[i] == "--host") Host = args[i + 1];
            else if (args[i] == "--port") Port = int.Parse(args[i + 1]);
            else if (args[i] == "--name") Name = args[i + 1];
            else if (args[i] == "--say") Say = args[i + 1];
            else if (args[i] == "--web") Web = args[i + 1];
            else if (args[i] == "--asset") Asset = int.Parse(args[i + 1]);
            else if (args[i] == "--frames") Frames = int.Parse(args[i + 1]);
        }

        CollabConnection Con = null;
        bool Optimise = false;
        switch (Scene)
        {
            case "collab": Con = CollabScene.Build(Host, Port, Name); break;
            // the editor works on the environment built from the web API
            case "editor": EnvironmentScene.Build(Web); EditorScene.Build(Web); Optimise = true; break;
            case "environment": EnvironmentScene.Build(Web); Optimise = true; break;
            case "model": ModelScene.Build(Web, Asset); break;
            case "options": OptionsScene.Build(); break;
            case "tutorial": OptionsScene.BuildTutorial(); break;
            case "mechanisms": MechanismScene.Build(); break;
            default: Console.WriteLine("Unknown scene " + Scene); return;
        }

        Transform ChatLog = Con != null ? Con.TextChat.IncomingPrefab.transform.parent : null;
        int Shown = ChatLog != null ? ChatLog.childCount : 0;
        // 20 ms frames
        for (int f = 0; f < Frames; f++)
        {
            Frame.Tick(0.02f);
            // the optimised pass runs once the environment is built
            if (Optimise && Debug.Logged.Exists(L => L.StartsWith("Environment Built")))
            {
                EnvironmentScene.Optimise();
                Optimise = false;
            }
            if (Con == null)
            {
                Thread.Sleep(20);
                continue;
            }
            // what the chat window shows
            for (; Shown < ChatLog.childCount; Shown++)
            {
                string Line = "[chat]";
                foreach (Text T in ChatLog.GetChild(Shown).gameObject.GetComponentsInChildren<Text>())
                    if (T.name != "Time")
                        Line += " " + T.text;
                Console.WriteLine(Line);
            }
            // the group message is typed, and ended with Enter, once the server has synced
            if (Say != null && CollabConnection.GetSessionID() >= 0)
            {
                Con.TextChat.Field.text = Say;
                Con.TextChat.Field.onEndEdit.Invoke(Say);
                Say = null;
            }
            Thread.Sleep(20);
        }
    }
}
