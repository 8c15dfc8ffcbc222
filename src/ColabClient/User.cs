namespace ColabClient
{
    // A user connected to the server, known by the session id the server gave it
    public class User
    {
        public uint Session;
        public string Name;
        public uint ChannelId;
    }
}
