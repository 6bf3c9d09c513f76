using System;
using System.Linq;
using GameFramework.DataTable;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    /// <summary>
    /// 游戏入口。
    /// The scene's entry: in Start it takes the framework components into these static properties
    /// and loads every data table and the dictionary. Loading is synchronous, and the procedure
    /// component enters its entrance procedure (ProcedureMain) at the end of the first frame,
    /// after every Start, so the data is there when ProcedureMain.OnEnter runs.
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        /// <summary>
        /// Dictionary loaded for the current language (Localization/{Language}/Dictionaries/).
        /// </summary>
        public const string DictionaryName = "Default";

        private static GameEntry s_Instance = null;

        /// <summary>
        /// The splash the scene shows until the game is entered; none when unset.
        /// </summary>
        [SerializeField]
        private GameObject m_Splash = null;

        public static BaseComponent Base
        {
            get;
            private set;
        }

        public static DataTableComponent DataTable
        {
            get;
            private set;
        }

        public static EntityComponent Entity
        {
            get;
            private set;
        }

        public static EventComponent Event
        {
            get;
            private set;
        }

        public static LocalizationComponent Localization
        {
            get;
            private set;
        }

        public static ObjectPoolComponent ObjectPool
        {
            get;
            private set;
        }

        public static ResourceComponent Resource
        {
            get;
            private set;
        }

        public static SoundComponent Sound
        {
            get;
            private set;
        }

        public static UIComponent UI
        {
            get;
            private set;
        }

        public static PersistentDataComponent PersistentData
        {
            get;
            private set;
        }

        /// <summary>
        /// Removes the scene's splash, once; does nothing when there is none.
        /// </summary>
        public static void UnloadSplash()
        {
            if (s_Instance == null || s_Instance.m_Splash == null)
            {
                return;
            }

            Destroy(s_Instance.m_Splash);
            s_Instance.m_Splash = null;
        }

        private void Start()
        {
            s_Instance = this;
            InitComponents();
            // The saved mutes and language, so the dictionary below is the chosen language's.
            SettingForm.ApplySavedSettings();
            LoadDataTables();
            Localization.LoadDictionary(DictionaryName);
        }

        private static void InitComponents()
        {
            Base = UnityGameFramework.Runtime.GameEntry.GetComponent<BaseComponent>();
            DataTable = UnityGameFramework.Runtime.GameEntry.GetComponent<DataTableComponent>();
            Entity = UnityGameFramework.Runtime.GameEntry.GetComponent<EntityComponent>();
            Event = UnityGameFramework.Runtime.GameEntry.GetComponent<EventComponent>();
            Localization = UnityGameFramework.Runtime.GameEntry.GetComponent<LocalizationComponent>();
            ObjectPool = UnityGameFramework.Runtime.GameEntry.GetComponent<ObjectPoolComponent>();
            Resource = UnityGameFramework.Runtime.GameEntry.GetComponent<ResourceComponent>();
            Sound = UnityGameFramework.Runtime.GameEntry.GetComponent<SoundComponent>();
            UI = UnityGameFramework.Runtime.GameEntry.GetComponent<UIComponent>();
            PersistentData = UnityGameFramework.Runtime.GameEntry.GetComponent<PersistentDataComponent>();
        }

        /// <summary>
        /// Every row class DRName is read from DataTables/Name.txt, e.g. DRScene from Scene.txt.
        /// </summary>
        private static void LoadDataTables()
        {
            Type[] rowTypes = typeof(GameEntry).Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.Name.StartsWith("DR")
                    && typeof(IDataRow).IsAssignableFrom(t))
                .OrderBy(t => t.Name, StringComparer.Ordinal)
                .ToArray();
            foreach (Type rowType in rowTypes)
            {
                string dataTableName = rowType.Name.Substring(2);
                string assetName = AssetUtility.GetDataTableAsset(dataTableName);
                DataTable.LoadDataTable(rowType, dataTableName, assetName);
            }
        }
    }
}
