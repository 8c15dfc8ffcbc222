// The start: plays the host for the collaboration panel against the collaboration server stand-in.
//   dotnet run --project examples/Scene -- --host 127.0.0.1 --port 6502 --name Alice [--say hello] [--frames 500]
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        string Host = "127.0.0.1", Name = "User", Say = null;
        int Port = 6502, Frames = 500;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--host") Host = args[i + 1];
            else if (args[i] == "--port") Port = int.Parse(args[i + 1]);
            else if (args[i] == "--name") Name = args[i + 1];
            else if (args[i] == "--say") Say = args[i + 1];
            else if (args[i] == "--frames") Frames = int.Parse(args[i + 1]);
        }

        CollabConnection Con = CollabScene.Build(Host, Port, Name);
        Transform ChatLog = Con.TextChat.IncomingPrefab.transform.parent;
        int Shown = ChatLog.childCount;
        // 20 ms frames; the group message is typed once the server has synced
        for (int f = 0; f < Frames; f++)
        {
            Frame.Tick(0.02f);
            // what the chat window shows
            for (; Shown < ChatLog.childCount; Shown++)
            {
                string Line = "[chat]";
                foreach (Text T in ChatLog.GetChild(Shown).gameObject.GetComponentsInChildren<Text>())
                    if (T.name != "Time")
                        Line += " " + T.text;
                Console.WriteLine(Line);
            }
            if (Say != null && CollabConnection.GetSessionID() >= 0)
            {
                Con.TextChat.Field.text = Say;
                Con.TextChat.SendTextMessage();
                Say = null;
            }
            Thread.Sleep(20);
        }
    }
}
