/*
 * Custom analytics of the game: items gained and levels ended or failed, each sent to the event
 * logger with its model as JSON.
 */
using fastJSON;

namespace CNBEventLgger
{
    public enum CNBPropItemType
    {
        cannon,
        bullet,
    }

    public enum CNBGameType
    {
        normal,
    }

    public class CNBPropItemModel
    {
        public CNBPropItemType item_type;
        public string item_name;
    }

    /// <summary>Coins and diamonds won in the level and in the bonus after it, and the progress in percent.</summary>
    public class CNBGainCollectionModel
    {
        public string in_game_coins;
        public string in_game_diamonds;
        public string after_game_coins;
        public string after_game_diamonds;
        public string progress;
    }

    public class CNBXiCustionTrackHelper : Singleton<CNBXiCustionTrackHelper>
    {
        public void TrackGainItem(CNBGameType gameType, CNBPropItemModel model)
        {
            Track("gain_item", gameType, model);
        }

        public void TrackEndLevel(CNBGameType gameType, CNBGainCollectionModel model)
        {
            Track("end_level", gameType, model);
        }

        public void TrackFailLevel(CNBGameType gameType, CNBGainCollectionModel model)
        {
            Track("fail_level", gameType, model);
        }

        private void Track(string name, CNBGameType gameType, object model)
        {
            Singleton<EventLogger>.Instance.LogEvent("xi_custom", name + "_" + gameType, JSON.ToJSON(model));
        }
    }
}
