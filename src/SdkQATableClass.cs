/*
 * Plain payload classes for the analytics events sent by HBSDKManager. Callers set the public
 * fields, and SendEvent serializes them with JsonUtility into JSON members named after the fields.
 * Each class is sent under one fixed event name, sometimes unlike the class name.
 */
namespace SynoMex
{
    /// <summary>
    /// Sent under the event name "work_complete"; method is a string and golden a boolean in the
    /// JSON.
    /// </summary>
    public class WorkComplete
    {
        public string method;
        
        public bool golden;
    }

    public class BurgerUnlock
    {
        public int type;
    }

    public class BurgerLevelUp
    {
        public int level;
        public int type;
        public int playerlevel;
    }

    public class PlayerLevelUp
    {
        public int level;
        public int multiple_type;
    }

    public class SceneUpgrade
    {
        public int level;
        public string content;
    }

    public class PlayTime
    {
        public string coin;
    }

    public class PlayDay
    {
        public string coin;
    }

    /// <summary>
    /// Sent as "active_rewardvideo". InterstAdSource below is sent as "active_interstitial" and
    /// carries only the source.
    /// </summary>
    public class RewardAdSource
    {
        public string source;
        public int level;
    }

    public class InterstAdSource
    {
        public string source;
    }

    public class OfflineReward
    {
        public int time;
        public int level;
    }

    public class SceneUnlock
    {
        public int level;
        public int scene;
        public string method;
    }

    public class SuperBurger
    {
        public int lv;
        public int level;
    }

    public class VipCustomer
    {
        public int lv;
        public int level;
    }

    public class IAPTry
    {
        public string goods;

    }

    public class IAPSuccess
    {
        public string goods;
    }

    public class DiamondTry
    {
        public string goods;
        public int level;
        public int diamond;

    }

    public class DiamondSuccess
    {
        public string goods;
        public int level;
        public int diamond;
    }

    /// <summary>
    /// Sent as "earning_AD"; status is written as a plain integer.
    /// </summary>
    public class Earning_AD
    {
        public int status;
    }

    public class EnterGame
    {
        public int status;
    }
    
    /// <summary>
    /// Sent under the event name "Task".
    /// </summary>
    public class TaskUE
    {
        public int type;
        public int playerlevel;
    }
    
    public class TreasureReward
    {
        public int sceneId;
        public int treasureType;
        public int playerlevel;
    }

    /// <summary>
    /// Sent under the event name "Newgift".
    /// </summary>
    public class NewGift
    {
        public string method;
    }
}
