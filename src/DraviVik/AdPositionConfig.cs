using System;

namespace DraviVik
{
    /// <summary>
    /// The ad units configured for one ad position (2 the level-win interstitial, 8 the banner), in
    /// the app's order of preference.
    /// </summary>
    [Serializable]
    public class AdPositionConfig
    {
        public AdKeyConfig[] ads;
    }
}
