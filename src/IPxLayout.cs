/*
 * Opens as a UGuiForm and adds no work of its own to the base open step.
 */
using UnityEngine;

namespace SynoMex
{
    /// <summary>
    /// 刘海屏适配
    /// </summary>
    public class IPxLayout : UGuiForm
    {
        private bool offsetChanged = false;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
        }
    }
}
