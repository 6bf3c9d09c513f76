/*
 * Loads item, customer, tray and effect assets through the resource component and keeps them in
 * per-kind caches on one shared instance. Each loader checks its cache first and, on a hit,
 * invokes the callback right away. On a miss, it starts an asynchronous load and invokes the
 * callback from the load's success callback, storing the result for later calls. Cache keys are
 * the names the callers pass in, before AssetUtility turns them into asset paths.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameFramework.Resource;
using UnityEngine;

namespace SynoMex
{
    public class ItemResourceHelper
    {
        /// <summary>
        /// The single shared instance, created on the first SharedInstance call.
        /// </summary>
        private static ItemResourceHelper instance;
        /// <summary>
        /// Each dictionary maps the name passed to its loader to the sprite that was loaded. Bottle
        /// and bottle-mask entries may hold null when the asset is not a Sprite.
        /// </summary>
        private Dictionary<string, Sprite> CustomerCaches { get; set; }
        private Dictionary<string, Sprite> BottleCaches { get; set; }

        private Dictionary<string, Sprite> BottleMaskCaches { get; set; }

        private Dictionary<string, Sprite> TrayCaches { get; set; }

        private GameObject CachedBurgerPoint { get; set; }


        /// <summary>
        /// The constructor leaves the caches null; only SharedInstance creates them, so obtain the
        /// helper through SharedInstance.
        /// </summary>
        public ItemResourceHelper()
        {
        }

        public static ItemResourceHelper SharedInstance()
        {
            if (instance == null)
            {
                instance = new ItemResourceHelper();
                instance.CustomerCaches = new Dictionary<string, Sprite>();
                instance.BottleCaches = new Dictionary<string, Sprite>();
                instance.BottleMaskCaches = new Dictionary<string, Sprite>();
                instance.TrayCaches = new Dictionary<string, Sprite>();
            }

            return instance;
        }

        /// <summary>
        /// On a cache hit, the callback runs synchronously before this method returns. On a miss,
        /// it runs later from the load callback.
        /// </summary>
        public void LoadBottleRes(string imageName, System.Action<Sprite> callback)
        {
            if (BottleCaches.ContainsKey(imageName))
            {
                callback.Invoke(BottleCaches[imageName]);
            }
            else
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetItemAsset(imageName), typeof(Sprite),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                    {
                        Sprite s = asset as Sprite;
                        // Two requests for the same name made before the first load finishes each
                        // start a load. The later completion skips Add to avoid a duplicate key
                        // but still passes its own sprite to its caller.
                        if (!BottleCaches.ContainsKey(imageName))
                        {
                            BottleCaches.Add(imageName, s);
                        }

                        callback.Invoke(s);
                    }));
            }
        }

        /// <summary>
        /// Chooses the full or empty image name by isFull. Both names share the bottle cache,
        /// because the key is the image name itself.
        /// </summary>
        public void LoadBottleRes(DRDrinkLevelup material, System.Action<Sprite> callback, bool isFull = false)
        {
            string imageName = isFull ? material.FullImageName : material.EmptyImageName;
            LoadBottleRes(imageName, callback);
            
        }

        /// <summary>
        /// Keyed by the fluid image name, in a cache separate from the bottle images.
        /// </summary>
        public void LoadBottleMaskRes(DRDrinkLevelup material, System.Action<Sprite> callback)
        {
            if (BottleMaskCaches.ContainsKey(material.FluidImageName))
            {
                callback.Invoke(BottleMaskCaches[material.FluidImageName]);
            }
            else
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetItemAsset(material.FluidImageName), typeof(Sprite),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                    {
                        Sprite s = asset as Sprite;
                        if (!BottleMaskCaches.ContainsKey(material.FluidImageName))
                        {
                            BottleMaskCaches.Add(material.FluidImageName, s);
                        }

                        callback.Invoke(s);
                    }));
            }
        }

        public void LoadCustomerRes(string imgPath, System.Action<Sprite> callback)
        {
            if (CustomerCaches.ContainsKey(imgPath))
            {
                callback.Invoke(CustomerCaches[imgPath]);
            }
            else
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetCustomerAssets(imgPath), typeof(Sprite),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                    {
                        Sprite s = asset as Sprite;

                        // Unlike the bottle loaders, a null result is not cached, so a later call
                        // for the same path tries the load again.
                        if (!CustomerCaches.ContainsKey(imgPath) && s != null)
                        {
                            CustomerCaches.Add(imgPath, s);
                        }

                        callback.Invoke(s);
                    }));
            }
        }
        
        /// <summary>
        /// Callers receive the loaded asset itself, shared across calls. If the asset is not a
        /// GameObject, the cache stays null and the next call loads it again.
        /// </summary>
        public void LoadBurgerPoint(System.Action<GameObject> callback)
        {
            if (CachedBurgerPoint != null)
            {
                callback.Invoke(CachedBurgerPoint);
            }
            else
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetEffectAssets("Drink_Point"),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                    {
                        CachedBurgerPoint = asset as GameObject;
                        callback.Invoke(CachedBurgerPoint);
                    }));
            }
        }

        public void LoadTray(string trayImageName, System.Action<Sprite> callback)
        {
            if (TrayCaches.ContainsKey(trayImageName))
            {
                callback.Invoke(TrayCaches[trayImageName]);
            }
            else
            {
                GameEntry.Resource.LoadAsset(AssetUtility.GetSceneTexture(trayImageName), typeof(Sprite),
                    new LoadAssetCallbacks((assetName, asset, duration, userData) =>
                    {
                        Sprite s = asset as Sprite;

                        // As with customers, a null result is not cached and is retried on the
                        // next call.
                        if (!TrayCaches.ContainsKey(trayImageName) && s != null)
                        {
                            TrayCaches.Add(trayImageName, s);
                        }

                        callback.Invoke(s);
                    }));
            }
        }
    }
}
