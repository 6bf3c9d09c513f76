/*
 * Describes one challenge row and finds the player's current and next challenge from saved
 * progress. ParseDataRow fills the fields from a text row. The static lookups then combine the
 * loaded DRChallenge table with GameEntry.PersistentData, where GetPrevBossId gives a stored Id
 * per scene and 0 means none is stored. Challenge ids within a scene are treated as consecutive,
 * because the following challenge is always looked up as the stored Id plus 1.
 */
using GameFramework.DataTable;
using System.Collections.Generic;
using System.Linq;

namespace SynoMex
{
    public class DRChallenge : IDataRow
    {
        public int Id
        {
            get;
            private set;
        }

        public int PrefabId
        {
            get;
            private set;
        }

        public string UIPrefab
        {
            get;
            private set;
        }

        public int SceneId
        {
            get;
            private set;
        }

        public bool FinalBoss
        {
            get;
            private set;
        }

        public BigInteger Target
        {
            get;
            private set;
        }

        public int SubRoleCount
        {
            get;
            private set;
        }

        public string SubTargetDuration
        {
            get;
            private set;
        }

        /// <summary>
        /// Kept as the raw text of the rewards column; GetRewards splits and parses it again on
        /// each call.
        /// </summary>
        private string Rewards
        {
            get;
            set;
        }

        public void ParseDataRow(string dataRowText)
        {
            string[] columnTexts = dataRowText.SplitDataRow();
            int index = 0;
            // Skips column 0; the reads that follow must keep the table's column order.
            index++;
            Id = int.Parse(columnTexts[index++]);
            PrefabId = int.Parse(columnTexts[index++]);
            UIPrefab = columnTexts[index++];
            SceneId = int.Parse(columnTexts[index++]);
            // bool.Parse accepts True or False in any letter case, but 0 or 1 throws.
            FinalBoss = bool.Parse(columnTexts[index++]);
            Target = new BigInteger( columnTexts[index++]);
            SubRoleCount = int.Parse(columnTexts[index++]);
            SubTargetDuration = columnTexts[index++];
            Rewards = columnTexts[index++];
        }

        public static DRChallenge CurrentChallenge()
        {
            return CurChallengeInScene();
        }

        static DRChallenge CurChallengeInScene(int sceneId = 0)
        {
            // A sceneId of 0 means the scene of the saved current level, which is how
            // CurrentChallenge reaches this method.
            if (sceneId == 0)
            {
                sceneId = GameEntry.PersistentData.GetCurrentLevel();
            }
            int prevId = GameEntry.PersistentData.GetPrevBossId(sceneId);
            if (prevId == 0)
            {
                // With no stored Id, the first matching row in table order is returned, so the
                // scene must have at least one challenge row or the [0] index fails.
                return GameEntry.DataTable.GetDataTable<DRChallenge>().GetDataRows(p => p.SceneId == sceneId)[0];
            }
            else
            {
                // Otherwise looks for Id prevId + 1 in the same scene; for example, a stored 3
                // looks for row 4. NextAvailableChallenge compares this result with null.
                return GameEntry.DataTable.GetDataTable<DRChallenge>().GetDataRow(p => p.SceneId == sceneId && p.Id == prevId + 1);
            }
        }

        public static DRChallenge NextAvailableChallenge()
        {
            var scenes = GameEntry.DataTable.GetDataTable<DRScene>().GetAllDataRows();
            DRChallenge next = null;
            // Scenes are tried in the order GetAllDataRows returns them, and the first scene that
            // yields a challenge wins; null means no scene yielded one.
            foreach (var item in scenes)
            {
                next = CurChallengeInScene(item.Id);
                if (next != null)
                {
                    break;
                }
            }

            return next;
        }

        /// <summary>
        /// Counts this scene's rows with an Id at or below the stored Id, and sets total to the
        /// scene's row count. Example: scene rows 11, 12 and 13 with a stored 12 return 2 and total
        /// 3.
        /// </summary>
        public int CurrentChallengeIndex(out int total)
        {
            int prevId = GameEntry.PersistentData.GetPrevBossId(SceneId);
            total = GameEntry.DataTable.GetDataTable<DRChallenge>().Count(p => p.SceneId == SceneId);
            if (prevId == 0)
            {
                return 0;
            }

            return GameEntry.DataTable.GetDataTable<DRChallenge>().Count(p => p.SceneId == SceneId && p.Id <= prevId);
        }

        public List<Pair<RewardType, BigInteger>> GetRewards()
        {
            // Expects pairs like 1,500;2,10, which give (1, 500) and (2, 10) with the first number
            // cast to RewardType. A trailing semicolon leaves an empty pair that int.Parse
            // rejects.
            var rewardStrs = Rewards.Split(';');
            var rewards = new List<Pair<RewardType, BigInteger>>(rewardStrs.Length);
            foreach (var item in rewardStrs)
            {
                var strs = item.Split(',');
                rewards.Add(new Pair<RewardType, BigInteger>((RewardType)int.Parse(strs[0]), new BigInteger(strs[1])));
            }

            return rewards;
        }

        private void AvoidJIT()
        {
            new Dictionary<int, DRChallenge>();
        }
    }
}
