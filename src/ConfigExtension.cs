/*
 * Adds a LoadConfig extension to the framework's config component. It turns a config name into an
 * asset path through AssetUtility and loads it at the config asset priority, passing userData
 * through unchanged.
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
    /// 配置组件扩展。
    /// </summary>
    public static class ConfigExtension
    {
        /// <summary>
        /// 加载配置。
        /// </summary>
        /// <param name="configComponent">配置组件。</param>
        /// <param name="configName">配置名称。</param>
        /// <param name="userData">用户自定义数据。</param>
        public static void LoadConfig(this ConfigComponent configComponent, string configName, object userData = null)
        {
            // A null or empty name only logs a warning and returns, so no asset path is built and
            // no load is started.
            if (string.IsNullOrEmpty(configName))
            {
                Log.Warning("Config name is invalid.");
                return;
            }

            configComponent.LoadConfig(configName, AssetUtility.GetConfigAsset(configName), Constant.AssetPriority.ConfigAsset, userData);
        }
    }
}
