// Starts the server stand-ins on 127.0.0.1 until stopped (Ctrl+C):
//   dotnet run --project stubs/Server -- --collab 6502 --web 6580 --data DIR
using System;
using System.IO;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        int CollabPort = 6502, WebPort = 6580;
        string DataDir = Path.Combine(Path.GetTempPath(), "server-data");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--collab") CollabPort = int.Parse(args[i + 1]);
            else if (args[i] == "--web") WebPort = int.Parse(args[i + 1]);
            else if (args[i] == "--data") DataDir = args[i + 1];
        }

        Console.WriteLine("Collaboration server on 127.0.0.1:" + new CollabServer().Start(CollabPort));
        Console.WriteLine("Web API on http://127.0.0.1:" + new WebApiServer(DataDir).Start(WebPort) + "/ (data in " + DataDir + ")");
        Thread.Sleep(Timeout.Infinite);
    }
}
