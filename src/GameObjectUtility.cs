/*
 * Walks the parent and all its descendants, inactive ones included, and stops at the first
 * transform whose name matches exactly. It returns that object's T component, adding one if
 * needed, or null when no name matches.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    public class GameObjectUtility
    {
        /// <summary>
        /// 按名字查找子物体(包括孙子物体和自己)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent">父物体</param>
        /// <param name="name">物体的完整名字</param>
        /// <returns></returns>
        public static T FindGameObject<T>(GameObject parent, string name) where T : Component
        {
            T result = default;
            // Passing true includes inactive objects in the search.
            var childTransforms = parent.GetComponentsInChildren<Transform>(true);
            foreach (var childTransform in childTransforms)
            {
                if(childTransform.name == name)
                {
                    result = childTransform.gameObject.GetOrAddComponent<T>();
                    break;
                }
            }
            return result;
        }
    }
}
