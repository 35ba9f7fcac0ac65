/*
 * Serializable settings: known URLs, a selected index defaulting to -1, and a proxy.
 */
using Opc;

namespace BelneLia.AlroNo
{
    [System.Serializable]
    public class UserAppData
    {
        public int SelectedURL = -1;
        public Opc.URL[] KnownUrls;
        public string ProxyServer;
    }
}
