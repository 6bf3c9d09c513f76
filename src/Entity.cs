using UnityEngine;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    /// <summary>
    /// Base of the game's entities. On show it places the object from its EntityData: the position
    /// unless UseNativePosition keeps the prefab's own, then the rotation and scale.
    /// </summary>
    public abstract class Entity : EntityLogic
    {
        /// <summary>
        /// The framework entity's id, the one ShowEntity, HideEntity and AttachEntity take.
        /// </summary>
        public int Id
        {
            get
            {
                return Entity.Id;
            }
        }

        protected override void OnShow(object userData)
        {
            base.OnShow(userData);

            EntityData entityData = userData as EntityData;
            if (entityData == null)
            {
                Log.Error("Entity data is invalid.");
                return;
            }

            if (!entityData.UseNativePosition)
            {
                transform.position = entityData.Position;
            }

            transform.rotation = entityData.Rotation;
            transform.localScale = entityData.Scale;
        }
    }
}
