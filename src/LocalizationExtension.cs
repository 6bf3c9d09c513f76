/*
 * Adds a LoadDictionary extension to the localization component. It maps a dictionary name to its
 * asset path through AssetUtility and loads it at the dictionary asset priority, passing userData
 * through.
 */
using GameFramework.DataTable;
using GameFramework.Download;
using GameFramework.Event;
using GameFramework.ObjectPool;
using GameFramework.Procedure;
using GameFramework.Resource;
using GameFramework.Sound;
using GameFramework.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    /// <summary>
    /// 本地化组件扩展。
    /// </summary>
    public static class LocalizationExtension
    {
        /// <summary>
        /// 加载字典。
        /// </summary>
        /// <param name="localizationComponent">本地化组件。</param>
        /// <param name="dictionaryName">字典名称。</param>
        /// <param name="userData">用户自定义数据。</param>
        public static void LoadDictionary(this LocalizationComponent localizationComponent, string dictionaryName, object userData = null)
        {
            // A null or empty name logs a warning and returns without building an asset path or
            // starting a load.
            if (string.IsNullOrEmpty(dictionaryName))
            {
                Log.Warning("Dictionary name is invalid.");
                return;
            }

            localizationComponent.LoadDictionary(dictionaryName, AssetUtility.GetDictionaryAsset(dictionaryName), Constant.AssetPriority.DictionaryAsset, userData);
        }
    }
}
