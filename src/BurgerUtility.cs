/*
 * Computes the game's economy and pacing values: the offline coin reward, burger price and golden
 * ratios, conveyor speed and spacing, customer frequency and capacity, and drink coin payouts.
 * Most methods follow one pattern: read an upgrade level from persistent data, use a named row of
 * the DRParam table when the level is 0, and otherwise look up the upgrade row matching that level
 * and the current scene, with a hard-coded fallback when a row is missing. The three static
 * multipliers are shared state that every coin payout multiplies together.
 */
using System.Numerics;
using GameFramework.Event;
using GameFramework;
using System.Globalization;
namespace SynoMex
{
    public static class BurgerUtility
    {
        /// <summary>
        /// Not set in the static constructor, so it starts at 0 and the drink coin results stay 0
        /// until it is assigned.
        /// </summary>
        public static int CoinTimes { get; set; }

        public static int LobbyFactor { get; set; }

        public static int AdEarning { get; set; }

        /// <summary>
        /// Makes LobbyFactor and AdEarning start as neutral multipliers, so a payout is unchanged
        /// until they are raised.
        /// </summary>
        static BurgerUtility()
        {
            LobbyFactor = 1;
            AdEarning = 1;
        }

        /// <summary>
        /// Maps a customer slot to a horizontal position: indices 0 to 6 are spaced symmetrically
        /// around 0, and -1 and 7 lie further out on each side. Any other index falls through to 0,
        /// the same value as index 3.
        /// </summary>
        public static float CustomerIndexToPos(int index)
        {
            switch (index)
            {
                case -1:
                    return -7f;
                case 0:
                    return -3.75f;
                case 1:
                    return -2.55f;
                case 2:
                    return -1.35f;
                case 3:
                    return 0f;
                case 4:
                    return 1.35f;
                case 5:
                    return 2.55f;
                case 6:
                    return 3.75f;
                case 7:
                    return 7f;
            }
            return 0;
        }

        public static BigInteger GetDeactiveRewardCoinCount(int interval)
        {
            // Stays 1 unless a saved earning boost was still running when the player left.
            int superRatio = 1;
            // The pair holds the earning row id in First and the time the boost was activated in
            // Second.
            ObjectPair pair = GameEntry.PersistentData.GetEarningData();
            if (pair != null)
            {
                System.DateTime clickTime = (System.DateTime)pair.Second;
                int earningId = (int)pair.First;
                DREarning earning = GameEntry.DataTable.GetDataTable<DREarning>().GetDataRow(earningId);
                System.DateTime now = System.DateTime.Now;
                // Subtracting the interval gives the moment the player went away. Example: boost
                // activated at 10:00 with a Time of 30 minutes, now 10:20 and interval 600 s, so
                // passTime is 10:10, before 10:30, and Multiple applies.
                System.DateTime passTime = now.AddSeconds(-interval);
                if (passTime < clickTime.AddMinutes(earning.Time))
                {
                    superRatio = earning.Multiple;
                }
            }
            // Absences of 60 seconds or less earn nothing and send no event.
            if (interval > 60)
            {
                HBSDKManager sdkManager = Global.SDKManager.GetComponent<HBSDKManager>();
                sdkManager.OfflineReward.level = GameEntry.PersistentData.GetPlayerLevel();
                sdkManager.OfflineReward.time = interval;
                // The statistics event reports the interval before it is capped below.
                sdkManager.SendEvent(SDKStatisticsEventType.OfflineReward);
                int maxSeconds = 3600;
                DRParam param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Offline_Reward");
                if (param != null)
                {
                    // The parameter is in minutes, so a value of 120 caps the reward at 7200
                    // seconds.
                    maxSeconds = int.Parse(param.Value) * 60;
                }
                if (interval >= maxSeconds)
                {
                    interval = maxSeconds;
                }
                int playerLevel = GameEntry.PersistentData.GetPlayerLevel();
                // The level check comes after the event is sent, so a level below 1 still reports
                // the absence but pays 0.
                if (playerLevel < 1)
                {
                    return 0;
                }
                DRPlayerLevel curLevelData = GameEntry.DataTable.GetDataTable<DRPlayerLevel>().GetDataRow(p => p.Id == playerLevel);
                int nightMultiple = 1;
                // When the duty flag is set, the night multiple from the parameter table scales
                // the reward, and it falls back to 1 if that row is missing.
                if (GameEntry.PersistentData.GetDutyFlag())
                {
                    param = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Shop_Manager_Night_Multiple");
                    nightMultiple = param != null ? int.Parse(param.Value) : 1;
                }
                // Cap-relative rate: with maxSeconds 3600, interval 1800, OfflineReward 1000,
                // nightMultiple 2 and superRatio 1, the result is 1800*1000*2*1/3600 = 1000. The product is
                // formed before the division, so integer truncation happens once.
                return (BigInteger)interval * curLevelData.OfflineReward * nightMultiple * superRatio / maxSeconds;
            }
            return 0;
        }

        /// <summary>
        /// Level 0 uses the default price multiple parameter, and a higher level uses the price
        /// upgrade row for the current scene. Either path returns 1 when its row is missing.
        /// </summary>
        public static float BurgerPriceFactor()
        {
            int level = GameEntry.PersistentData.GetBurgerPriceLevel(0);
            if (level == 0)
            {
                DRParam factorParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Defalut_Price_Multiple");
                if (factorParam != null)
                    return float.Parse(factorParam.Value, CultureInfo.InvariantCulture);
                return 1f;
            }
            int sceneId = GameEntry.PersistentData.GetCurrentLevel();
            DRPriceUpgrade upgrade = GameEntry.DataTable.GetDataTable<DRPriceUpgrade>().GetDataRow(p => p.Level == level && p.SceneId == sceneId);
            if (upgrade != null)
                return upgrade.PriceFactor;
            return 1f;
        }

        /// <summary>
        /// Uses the same lookup as BurgerPriceFactor but reads the golden burger ratio, and falls
        /// back to 0.1 instead of 1.
        /// </summary>
        public static float GoldenBurgerRatio()
        {
            int level = GameEntry.PersistentData.GetBurgerPriceLevel(0);
            if (level == 0)
            {
                DRParam factorParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Defalut_Price_GoldenRatio");
                if (factorParam != null)
                {
                    return float.Parse(factorParam.Value, CultureInfo.InvariantCulture);
                }
                return 0.1f;
            }
            int sceneId = GameEntry.PersistentData.GetCurrentLevel();
            DRPriceUpgrade upgrade = GameEntry.DataTable.GetDataTable<DRPriceUpgrade>().GetDataRow(p => p.Level == level && p.SceneId == sceneId);
            if (upgrade != null)
                return upgrade.GoldenBurger;
            return 0.1f;
        }

        /// <summary>
        /// Speed is a base value times a level multiplier. Example: Conveyer_Speed 2 and a level
        /// row factor of 1.5 give 3; at level 0 with no default row the multiplier stays 1, giving
        /// 2.
        /// </summary>
        public static float BurgerConveyorSpeed()
        {
            float speed = 2f;
            DRParam speedParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Conveyer_Speed");
            if (speedParam != null)
            {
                speed = float.Parse(speedParam.Value, CultureInfo.InvariantCulture);
            }

            int level = GameEntry.PersistentData.GetSpeedLevel(0);
            float multiple = 1;
            if (level == 0)
            {
                speedParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Defalut_Speed_Conveyer");
                if (speedParam != null)
                {
                    multiple = float.Parse(speedParam.Value, CultureInfo.InvariantCulture);
                }
            }
            else
            {
                int sceneId = GameEntry.PersistentData.GetCurrentLevel();
                var upgrade = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRow(p => p.SceneId == sceneId && p.Level == level);
                if (upgrade != null)
                    multiple = upgrade.ConveyorSpeedFactor;
            }
            return speed * multiple;
        }

        /// <summary>
        /// Gap is the base spacing times a multiplier, but the multiplier's fallback is 10, not 1:
        /// with no rows at all, level 0 yields 25 * 10 = 250.
        /// </summary>
        public static float BurgerGap()
        {
            float spacing = 25f;
            DRParam spacingParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Conveyer_Spacing");
            if (spacingParam != null)
            {
                spacing = float.Parse(spacingParam.Value, CultureInfo.InvariantCulture);
            }

            int level = GameEntry.PersistentData.GetSpeedLevel(0);
            float multiple = 10;
            if (level == 0)
            {
                spacingParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Defalut_Speed_Spacing");
                if (spacingParam != null)
                {
                    multiple = float.Parse(spacingParam.Value, CultureInfo.InvariantCulture);
                }
            }
            else
            {
                int sceneId = GameEntry.PersistentData.GetCurrentLevel();
                var upgrade = GameEntry.DataTable.GetDataTable<DRSpeedUpgrade>().GetDataRow(p => p.SceneId == sceneId && p.Level == level);
                if (upgrade != null)
                    multiple = upgrade.BurgerSpaceFactor;
            }
            return spacing * multiple;
        }

        /// <summary>
        /// Level 0 reads the default frequency parameter, and a higher level uses the customer
        /// upgrade row for the scene. The value 5 survives only when that upgrade row is missing.
        /// </summary>
        public static float CustomerRatio()
        {
            float ratio = 5;
            int level = GameEntry.PersistentData.GetCustomerUpgradeLevel(0);
            if (level == 0)
            {
                DRParam customerRatio = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Defalut_Customer_Frequency");
                ratio = float.Parse(customerRatio.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                int sceneId = GameEntry.PersistentData.GetCurrentLevel();
                var upgrade = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRow(p => p.SceneId == sceneId && p.Level == level);
                if (upgrade != null)
                    ratio = upgrade.IdleCustomerFactor;
            }
            return ratio;
        }

        /// <summary>
        /// Branches on player level rather than customer upgrade level; at player level above 0 the
        /// row is looked up with the customer level, which may be 0.
        /// </summary>
        public static int MaxCustomerNumber()
        {
            int customerNum = 3;
            int playerLevel = GameEntry.PersistentData.GetPlayerLevel();
            int customerLevel = GameEntry.PersistentData.GetCustomerUpgradeLevel(0);
            if (playerLevel == 0)
            {
                DRParam customerNumParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Defalut_Customer_Number");
                if (customerNumParam != null)
                    customerNum = int.Parse(customerNumParam.Value);
            }
            else
            {
                int sceneId = GameEntry.PersistentData.GetCurrentLevel();
                var upgrade = GameEntry.DataTable.GetDataTable<DRCustomerUpgrade>().GetDataRow(p => p.SceneId == sceneId && p.Level == customerLevel);
                if (upgrade != null)
                    customerNum = upgrade.CustomerSpace;
            }
            return customerNum;
        }

        public static int OperationSpeedUp()
        {
            // Used when the Operation_SpeedUp row is absent. The value is parsed as an integer, so
            // a fractional entry in the table would not parse.
            int speed = 2;
            DRParam speedParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "Operation_SpeedUp");
            if (speedParam != null)
            {
                speed = int.Parse(speedParam.Value);
            }
            return speed;
        }

        /// <summary>
        /// The golden multiplier is kept as a decimal, scaled by 1000 to an integer and divided
        /// back after the integer multiplications. Example: GoldenDrink 1.5 gives 1500, and with a
        /// price of 200 and all three factors at 1, 1500 * 200 / 1000 = 300. Digits past the third
        /// decimal place are dropped by the cast.
        /// </summary>
        public static BigInteger DrinkCoin(DRDrink drink, bool isGolden)
        {
            if (isGolden)
            {
                decimal goldenTimes = 2;
                DRParam multipleParam = GameEntry.DataTable.GetDataTable<DRParam>().GetDataRow(p => p.Name == "GoldenDrink");
                if (multipleParam != null)
                {
                    goldenTimes = decimal.Parse(multipleParam.Value, CultureInfo.InvariantCulture);
                }

                int ratio = (int)(goldenTimes * 1000);
                return ratio * drink.DrinkPrice() * CoinTimes * LobbyFactor * AdEarning / 1000;
            }
            // The non-golden payout is the price times the three shared multipliers, with no
            // parameter lookup.
            return drink.DrinkPrice() * CoinTimes * LobbyFactor * AdEarning;
        }

        /// <summary>
        /// Pays the SuperDrink value of the player's level row times the shared multipliers.
        /// Multiplying LobbyFactor by 1000 and dividing by 1000 at the end cancels out exactly, so
        /// the result equals SuperDrink * CoinTimes * LobbyFactor * AdEarning. It returns 0 when
        /// the level has no row.
        /// </summary>
        public static BigInteger AdvBurgerCoin()
        {
            int level = GameEntry.PersistentData.GetPlayerLevel();
            var playerLevel = GameEntry.DataTable.GetDataTable<DRPlayerLevel>().GetDataRow(p => p.Id == level);
            if (playerLevel != null)
            {
                BigInteger superPrice = playerLevel.SuperDrink;
                return superPrice * CoinTimes * (LobbyFactor * 1000) * AdEarning / 1000;
            }
            return 0;
        }
    }
}
