// Stand-in for GameFramework.Resource and UnityGameFramework.Runtime.ResourceComponent (not the library): assets read from the checkout's Assets/ folder, answered on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework;
using GameFramework.Resource;
using UnityEngine;

namespace GameFramework.Resource
{
    public enum LoadResourceStatus { Success, NotExist, NotReady, DependencyError, TypeError, AssetError }

    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);

    public delegate void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData);

    public sealed class LoadAssetCallbacks
    {
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback) : this(loadAssetSuccessCallback, null) { }

        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback)
        {
            LoadAssetSuccessCallback = loadAssetSuccessCallback ?? throw new GameFrameworkException("Load asset success callback is invalid.");
            LoadAssetFailureCallback = loadAssetFailureCallback;
        }

        public LoadAssetSuccessCallback LoadAssetSuccessCallback { get; }
        public LoadAssetFailureCallback LoadAssetFailureCallback { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Loads assets by path under Host.AssetsRoot: text (.txt .xml .json .bytes) as TextAsset (or string when asked),
    /// .prefab through PrefabLoader, art as a blank Sprite named after the file, sound as a blank AudioClip,
    /// .mat as a Material. The answer comes on the next frame; a missing text asset answers with the failure callback.
    /// </summary>
    public sealed class ResourceComponent : GameFrameworkComponent
    {
        private readonly Dictionary<string, object> m_Cache = new Dictionary<string, object>();

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks, object userData = null)
        {
            LoadAsset(assetName, null, 0, loadAssetCallbacks, userData);
        }

        public void LoadAsset(string assetName, Type assetType, LoadAssetCallbacks loadAssetCallbacks, object userData = null)
        {
            LoadAsset(assetName, assetType, 0, loadAssetCallbacks, userData);
        }

        public void LoadAsset(string assetName, Type assetType, int priority, LoadAssetCallbacks loadAssetCallbacks, object userData = null)
        {
            if (string.IsNullOrEmpty(assetName)) throw new GameFrameworkException("Asset name is invalid.");
            if (loadAssetCallbacks == null) throw new GameFrameworkException("Load asset callbacks is invalid.");
            Host.NextFrame(() =>
            {
                object asset = LoadNow(assetName, assetType, out string error);
                // The duration passed is always 0, and every failure, even an extension not
                // handled below, reports NotExist; the library passes the seconds the load took
                // and a status that matches the cause.
                if (asset != null) loadAssetCallbacks.LoadAssetSuccessCallback(assetName, asset, 0f, userData);
                else if (loadAssetCallbacks.LoadAssetFailureCallback != null) loadAssetCallbacks.LoadAssetFailureCallback(assetName, LoadResourceStatus.NotExist, error, userData);
                else Log.Error("Load asset '{0}' failure: {1}", assetName, error);
            });
        }

        /// <summary>The text of an asset file, or null if it does not exist.</summary>
        internal static string ReadText(string assetName)
        {
            string path = Path.Combine(Host.AssetsRoot ?? ".", assetName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private object LoadNow(string assetName, Type assetType, out string error)
        {
            error = null;
            string ext = Path.GetExtension(assetName).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(assetName);
            switch (ext)
            {
                case ".txt": case ".xml": case ".json": case ".bytes":
                    string text = ReadText(assetName);
                    if (text == null) { error = string.Format("Asset '{0}' does not exist.", assetName); return null; }
                    if (assetType == typeof(string)) return text;
                    return new TextAsset(text) { name = name };
            }
            if (m_Cache.TryGetValue(assetName, out object cached) && !(cached is UnityEngine.Object o && o == null)) return cached;
            object asset;
            switch (ext)
            {
                case ".prefab": asset = PrefabLoader.Load(assetName); break;
                // Art comes as a Sprite whatever assetType asks for, so a request for a Texture2D
                // also gets a Sprite; the library returns an asset of the requested type.
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd":
                    asset = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f)); break;
                case ".mp3": case ".wav": case ".ogg":
                    asset = AudioClip.Create(name, 1, 1, 44100, false); break;
                case ".mat": asset = new Material(Shader.Find("Standard")); break;
                default: error = string.Format("Asset '{0}' has a type the stand-in does not load.", assetName); return null;
            }
            if (asset is UnityEngine.Object uo) uo.name = name;
            m_Cache[assetName] = asset;
            return asset;
        }
    }
}
