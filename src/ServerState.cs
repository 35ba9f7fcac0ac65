namespace BelneLia.AlroNo
{
    /// <summary>
    /// state of a server.
    /// </summary>
    public enum ServerState
    {
        /// <summary>
        /// Explicit values keep each state's number fixed if members are reordered.
        /// </summary>
        unknown = 0,
        running = 1,
        failed = 2,
        noConfig = 3,
        suspended = 4,
        test = 5,
        commFault = 6
    }
}
