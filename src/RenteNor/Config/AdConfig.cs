using System;

namespace RenteNor.Config
{
    /// <summary>
    /// One ad network's unit ids.
    /// </summary>
    [Serializable]
    public class AdConfig
    {
        public string bannerId;
        public string interstitialId;
        public string rewardId;
    }
}
