/*
 * Serializable record of a device name, a model name and the quality level to use for that device.
 * Unity serialization fills the three private fields, and the class exposes them read-only, with
 * no setters and no other constructor.
 */
using GameFramework;
using System;
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// 机型。
    /// </summary>
    [Serializable]
    public class DeviceModel
    {
        [SerializeField]
        private string m_DeviceName = null;

        [SerializeField]
        private string m_ModelName = null;

        /// <summary>
        /// Holds the enum's default value until serialized data sets it.
        /// </summary>
        [SerializeField]
        private QualityLevelType m_QualityLevel;

        public DeviceModel()
        {
        }

        /// <summary>
        /// 获取设备名。
        /// </summary>
        public string DeviceName
        {
            get
            {
                return m_DeviceName;
            }
        }

        /// <summary>
        /// 获取手机型号。
        /// </summary>
        public string ModelName
        {
            get
            {
                return m_ModelName;
            }
        }

        /// <summary>
        /// 获取画质所用的等级。
        /// </summary>
        public QualityLevelType QualityLevel
        {
            get
            {
                return m_QualityLevel;
            }
        }
    }
}
