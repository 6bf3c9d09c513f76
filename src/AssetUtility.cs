/*
 * Builds Unity asset paths as strings. Each method joins a folder under the fixed root
 * "Assets/Game/", the caller's asset name and a fixed file extension through string.Format.
 * Nothing here loads or checks the asset. The only outside state read is the current localization
 * language, used for dictionary paths. The methods keep no state of their own, so they can be
 * called in any order.
 */
namespace SynoMex
{
    /// <summary>
    /// <para>Game资源辅助器。推荐建立资源字典，这样无论资源是在AssetBundle中还是在编辑器都是安全的。</para>
    /// </summary>
    public static class AssetUtility
    {
        /// <summary>
        /// Every directory constant below is built from RootDir by concatenation, so changing it
        /// moves all paths. Each directory ends with "/" so a name can be appended directly.
        /// </summary>
        public const string RootDir = "Assets/Game/";
        public const string ConfigDir = RootDir + "Configs/";
        public const string DataTableDir = RootDir + "DataTables/";
        public const string LocalizationDir = RootDir + "Localization/";
        public const string ScenesDir = RootDir + "Scenes/";
        public const string MusicDir = RootDir + "Musics/";
        public const string SoundsDir = RootDir + "Sounds/";
        public const string EntitiesDir = RootDir + "Entities/";
        public const string TextureDir = RootDir + "Textures/";
        public const string UIFormsDir = RootDir + "UI/UIForms/";
        public const string UISoundsDir = RootDir + "UI/UISounds/";
        public const string UIBossDir = RootDir + "UI/UIItems/Boss/";
        public const string MaterialDir = RootDir + "Materials/";

        /// <summary>
        /// Nested inside TextureDir, so it resolves to "Assets/Game/Textures/ScenceDrink/".
        /// </summary>
        public const string SceneTextureDir = TextureDir + "ScenceDrink/";
        public static string GetConfigAsset(string assetName)
        {
            // The asset name is not validated. For example, "Default" gives
            // "Assets/Game/Configs/Default.txt", while a null name is formatted as empty and gives
            // "Assets/Game/Configs/.txt".
            return string.Format("{0}{1}.txt", ConfigDir, assetName);
        }

        public static string GetDataTableAsset(string assetName)
        {
            return string.Format("{0}{1}.txt", DataTableDir, assetName);
        }

        public static string GetDictionaryAsset(string assetName)
        {
            // Reads GameEntry.Localization.Language each time it is called, so the same name maps
            // to a different folder after the language changes. The result has the form
            // "Assets/Game/Localization/<language name>/Dictionaries/<name>.xml".
            return string.Format("{0}{1}/Dictionaries/{2}.xml", LocalizationDir, GameEntry.Localization.Language.ToString(), assetName);
        }

        public static string GetFontAsset(string assetName)
        {
            // Fonts share one folder for all languages, and the extension is the uppercase ".TTF".
            return string.Format("{0}Fonts/{1}.TTF", LocalizationDir, assetName);
        }

        public static string GetSceneAsset(string assetName)
        {
            return string.Format("{0}{1}.unity", ScenesDir, assetName);
        }
        /// <summary>
        /// 获得音乐资源路径。
        /// </summary>
        /// <param name="assetName">资源名称（资源文件格式的名称）。</param>
        /// <returns>资源路径。</returns>
        public static string GetMusicAsset(string assetName)
        {
            // Music and sounds both use ".mp3" and differ only by folder, while UI sounds use
            // ".wav".
            return string.Format("{0}{1}.mp3", MusicDir, assetName);
        }
        /// <summary>
        /// 获得声音资源路径。
        /// </summary>
        /// <param name="assetName">资源名称（资源文件格式的名称）。</param>
        /// <returns>资源路径。</returns>
        public static string GetSoundAsset(string assetName)
        {
            return string.Format("{0}{1}.mp3", SoundsDir, assetName);
        }

        /// <summary>
        /// 获得实体资源路径。
        /// </summary>
        /// <param name="assetName">资源名称（资源文件格式的名称）。</param>
        /// <returns>资源路径。</returns>
        public static string GetEntityAsset(string assetName)
        {
            return string.Format("{0}{1}.prefab", EntitiesDir, assetName);
        }

        /// <summary>
        /// 获得界面资源路径。
        /// </summary>
        /// <param name="assetName">资源名称（资源文件格式的名称）。</param>
        /// <returns>资源路径。</returns>
        public static string GetUIFormAsset(string assetName)
        {
            return string.Format("{0}{1}.prefab", UIFormsDir, assetName);
        }

        public static string GetUISoundAsset(string assetName)
        {
            return string.Format("{0}{1}.wav", UISoundsDir, assetName);
        }
        public static string GetTextureAsset(string assetName)
        {
            return string.Format("{0}{1}.png", TextureDir, assetName);
        }
        public static string GetPackageAsset(string assetName)
        {
            // Resolves to "Assets/Game/Textures/Item/Package/<name>.png", one level below the
            // folder used by GetItemAsset.
            return string.Format("{0}{1}.png", TextureDir+ "Item/Package/", assetName);
        }
        public static string GetItemAsset(string assetName)
        {
            return string.Format("{0}{1}.png", TextureDir + "Item/" , assetName);
        }
        public static string GetCustomerAssets(string assetName)
        {
            // The concatenated folder equals TextureDir + "Customers/", giving
            // "Assets/Game/Textures/Customers/<name>.png".
            return string.Format("{0}{1}.png", RootDir + "Textures" + "/Customers/", assetName);
        }
        public static string GetUITextureAssets(string assetName)
        {
            return string.Format("{0}{1}.png", RootDir + "Textures" + "/UIDrink/", assetName);
        }
        public static string GetUIBurgerAssets(string assetName)
        {
            // Gives "Assets/Game/Entities/UIBurger/<name>.prefab", a subfolder of EntitiesDir.
            // GetEffectAssets follows the same pattern with "Effect/".
            return string.Format("{0}{1}.prefab", RootDir + "Entities" + "/UIBurger/", assetName);
        }
        public static string GetEffectAssets(string assetName)
        {
            return string.Format("{0}{1}.prefab",RootDir + "Entities"+"/Effect/", assetName);
        }
        public static string GetUIItemAssets(string assetName)
        {
            // Gives "Assets/Game/UI/UIItems/<name>.prefab". The boss prefabs read by
            // GetUIBossAssets sit in its "Boss/" subfolder.
            return string.Format("{0}{1}.prefab", RootDir + "UI" + "/UIItems/", assetName);
        }
        public static string GetUIBossAssets(string boss)
        {
            return string.Format("{0}{1}.prefab",UIBossDir,boss);
        }

        public static string GetSceneTexture(string assetName)
        {
            // For example, "Bar" gives "Assets/Game/Textures/ScenceDrink/Bar.png".
            return string.Format("{0}{1}.png", SceneTextureDir, assetName);
        }
    }
}
