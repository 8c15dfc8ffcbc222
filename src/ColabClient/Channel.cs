namespace ColabClient
{
    // A channel on the server (a collaboration "group")
    public class Channel
    {
        public uint ID;
        public string Name;
    }
}
