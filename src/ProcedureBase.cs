/*
 * Base class for the game's procedures that adds a UseNativeDialog flag, which defaults to false
 * and which subclasses may override.
 */
using GameFramework.Fsm;

namespace SynoMex
{
    /// <summary>
    /// 流程基类。
    /// </summary>
    public abstract class ProcedureBase : GameFramework.Procedure.ProcedureBase
    {
        /// <summary>
        /// 是否使用原生对话框。
        /// </summary>
        public virtual bool UseNativeDialog
        {
            get
            {
                return false;
            }
        }
    }
}
