using System;

namespace RenteNor.Config
{
    /// <summary>
    /// One remote config of a group: the user label it is for and the share of users (percent) it goes to.
    /// </summary>
    public interface IGameConfig
    {
        string getUserLabel();
        int getLabelRatio();
    }

    [Serializable]
    public class GameConfig : IGameConfig
    {
        public string userLabel;
        public int labelRatio;

        public string getUserLabel()
        {
            return userLabel;
        }

        public int getLabelRatio()
        {
            return labelRatio;
        }
    }
}
