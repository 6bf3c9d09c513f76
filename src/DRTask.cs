/*
 * One row of the task table, parsed from text. Helpers decode the packed TaskTagType according to
 * the task kind and find the neighbouring task of the same kind in Id order. SceneId, DrinkNo and
 * FunctionType each accept only certain task types and throw NotSupportedException for the rest.
 */
using UnityEngine;
using System;
using GameFramework.DataTable;
using System.Linq;
using System.Collections.Generic;

namespace SynoMex
{
    /// <summary>
    /// 任务数据。
    /// </summary>
    public class DRTask : IDataRow
    {
        public DRTask()
        {
            
        }

        /// <summary>
        /// 任务Id，自增id,用于标识任务的开始结束
        /// </summary>
        public int Id
        {
            get;
            private set;
        }

        /// <summary>
        /// 任务类型，目前枚举定义2种（）。----1关卡功能型任务  2饮料绑定型任务 
        /// </summary>
        public TaskType TaskType
        {
            get;
            private set;
        }

        /// <summary>
        /// 任务条件类型，在mini任务时，判断根据任务的条件，是否需要显示任务界面，任务条件2种。
        /// </summary>
        public TaskConditionType ConditionType
        {
            get;
            private set;
        }

        /// <summary>
        /// 任务条件类型对应的值，
        /// </summary>
        public int ConditionValue
        {
            get;
            private set;
        }

        /// <summary>
        /// 任务标记类型（关卡：关卡Id，饮料：饮料No），策划定义 关卡功能型任务，功能型任务定义两位 十位为关卡，个 位 1右1左2取2，
        /// </summary>
        public int TaskTagType
        {
            get;
            private set;
        }

        public int SceneId()
        {
            if(TaskType == TaskType.FunctionLevelTask)
            {
                // Function tasks pack two digits: TaskTagType 21 gives scene 2 here and function 1
                // in FunctionType.
                return TaskTagType / 10;
            }
            else if(TaskType == TaskType.DrinkLevelTask)
            {
                // Drink tasks keep the scene in the hundreds, so 305 gives scene 3.
                return TaskTagType / 100;
            }
            else
            {
                throw new NotSupportedException();
            }
        }
        
        public int DrinkNo()
        {
            if (TaskType == TaskType.DrinkLevelTask)
            {
                // Removes the scene hundreds: for 305, 305 % 300 leaves drink number 5.
                return TaskTagType % (TaskTagType / 100 * 100);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public int FunctionType()
        {
            if (TaskType == TaskType.FunctionLevelTask)
            {
                return TaskTagType % 10;
            }
            else
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// 任务标记值，任务完成度的分母
        /// </summary>
        public int TaskTagValue
        {
            get;
            private set;
        }

        /// <summary>
        /// 任务描述，界面上显示的描述文字
        /// </summary>
        public string TaskDesc
        {
            get;
            private set;
        }

        /// <summary>
        /// 任务图标。前空格后后空格，界面显示
        /// </summary>
        public string TaskIcon
        {
            get;
            private set;
        }

        /// <summary>
        /// 任务奖励类型，金币，钻石
        /// </summary>
        public TaskRewardType RewardType
        {
            get;
            private set;
        }

        /// <summary>
        /// 任务奖励数额，金币和钻石数额，视RewardType的类型而定
        /// </summary>
        public BigInteger RewardAmount
        {
            get;
            private set;
        }

        public string SceneIcon
        {
            get;
            private set;
        }

        // 根据任务id得到下一任务
        public DRTask NextTask()
        {
            // Only tasks of this task's type with a larger Id qualify, and the smallest of those
            // is next. After the last task, null comes back. For example, with ids 3, 5 and 8, the
            // task after 5 is 8.
            var tasks = GameEntry.DataTable.GetDataTable<DRTask>().GetDataRows(task => task.TaskType == TaskType && task.Id > this.Id);
            return tasks.OrderBy(task => task.Id).FirstOrDefault();
        }

        public DRTask PrevTask()
        {
            // Mirror of NextTask: the largest smaller Id wins. With ids 3, 5 and 8, the task
            // before 5 is 3, and the first task gets null.
            var tasks = GameEntry.DataTable.GetDataTable<DRTask>().GetDataRows(task => task.TaskType == TaskType && task.Id < this.Id);
            return tasks.OrderBy(task => task.Id).LastOrDefault();
        }

        /// <summary>
        /// 解析数据行。
        /// </summary>
        /// <param name="dataRowText">要解析的数据行文本。</param>
        public void ParseDataRow(string dataRowText)
        {
            string[] text = dataRowText.SplitDataRow();
            int index = 0;
            // Column 0 is skipped. Values start at column 1 in the order of the assignments below,
            // and a missing or non-numeric column throws.
            index++;
            Id = int.Parse(text[index++]);
            TaskType = (TaskType)int.Parse(text[index++]);
            ConditionType = (TaskConditionType)int.Parse(text[index++]);
            ConditionValue = int.Parse(text[index++]);
            TaskTagType = int.Parse(text[index++]);
            TaskTagValue = int.Parse(text[index++]);
            TaskDesc = text[index++];
            TaskIcon = text[index++];
            RewardType = (TaskRewardType)int.Parse(text[index++]);
            // The reward is read from text as a BigInteger, so amounts beyond int range are kept
            // intact.
            RewardAmount = new BigInteger(text[index++]);
            SceneIcon = text[index++];
        }

        private void AvoidJIT()
        {
            // Naming Dictionary<int, DRTask> puts that generic instantiation into ahead-of-time
            // compiled code. Run, the method only creates and discards a dictionary.
            new Dictionary<int, DRTask>();
        }

    }
}
