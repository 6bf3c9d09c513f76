/*
 * Extension methods that show game entities through the framework's entity component. Each public
 * Show method picks a logic type, an entity group and priority 90, then calls one private
 * ShowEntity. ShowEntity looks up the entity's data table row by TypeId, prefixes the row's asset
 * name with a folder chosen by logic type, and passes data.Id as the entity id. GenerateSerialId
 * hands out ids from one static counter shared by every caller.
 */
using GameFramework;

using GameFramework.DataTable;
using System;
using System.Resources;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SynoMex
{
    /// <summary>
    /// 实体组件扩展。
    /// </summary>
    public static class EntityExtension
    {
        /// <summary>
        /// Counts down from zero, so GenerateSerialId returns -1, then -2, then -3, and every id it
        /// gives is negative.
        /// </summary>
        private static int s_SerialId = 0;
        public const string CustomerGroup = "Customer";
        public const string Group_Path = "Path";
        public const string HamburgGroup = "HamburgGroup";
        public const string Group_Background = "BackgroundGroup";

        private static void ShowEntity(this EntityComponent entityComponent, Type logicType, string entityGroup, int priority, EntityData data)
        {
            if (data == null)
            {
                Log.Warning("Data is invalid.");
                return;
            }

            IDataTable<DREntity> dtEntity = GameEntry.DataTable.GetDataTable<DREntity>();
            DREntity drEntity = dtEntity.GetDataRow(data.TypeId);
            if (drEntity == null)
            {
                Log.Warning("Can not load entity id '{0}' from data table.", data.TypeId.ToString());
                return;
            }
            string path = GetPathByLogicType(logicType);
            // Example: a Boss row whose AssetName is X becomes Boss/X, while a type with no folder
            // keeps the bare name.
            string assetName = path == null ? drEntity.AssetName : path + drEntity.AssetName;
            entityComponent.ShowEntity(data.Id, logicType, AssetUtility.GetEntityAsset(assetName), entityGroup, priority, data);
        }

        /// <summary>
        /// Only Tray and Bottle map to Item/ and only Boss maps to Boss/. Every other type gets
        /// null, which ShowEntity reads as no prefix.
        /// </summary>
        public static string GetPathByLogicType(Type type)
        {
            string ret = null;
            if (type.Equals(typeof(Tray)) || type.Equals(typeof(Bottle)))
            {
                ret = "Item/";
            }
            else if (type.Equals(typeof(Boss)))
            {
                ret = "Boss/";
            }

            return ret;
        }

        public static void ShowGameBackground(this EntityComponent entityComponent, GameBackgroundData data)
        {
            ShowEntity(entityComponent, typeof(GameBackground), Group_Background, 90, data);
        }

        public static void ShowCustomer(this EntityComponent entityComponent, CustomerData data)
        {
            // Customers and bosses set UseNativePosition to true and share CustomerGroup. Trays
            // set it to false, and ShowBottle leaves whatever value the data already holds.
            data.UseNativePosition = true;
            ShowEntity(entityComponent, typeof(Customer), CustomerGroup, 90, data);
        }

        public static void ShowBoss(this EntityComponent entityComponent, BossData data)
        {
            data.UseNativePosition = true;
            ShowEntity(entityComponent, typeof(Boss), CustomerGroup, 90, data);
        }

        public static int GenerateSerialId(this EntityComponent entityComponent)
        {
            return --s_SerialId;
        }

        public static void ShowTray(this EntityComponent entityComponent, TrayData data)
        {
            data.UseNativePosition = false;
            ShowEntity(entityComponent, typeof(Tray), Group_Background, 90, data);
        }

        public static void ShowBottle(this EntityComponent entityComponent, BottleData data)
        {
            ShowEntity(entityComponent, typeof(Bottle), HamburgGroup, 90, data);
        }
    }
}
