using System;

namespace DraviVik
{
    /// <summary>
    /// One ad unit of a position: its network (an ADNetworkType value) and the unit key.
    /// </summary>
    [Serializable]
    public class AdKeyConfig
    {
        public int ad_network;
        public string key;
    }
}
