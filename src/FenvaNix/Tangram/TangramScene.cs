/*
 * Abstract base for tangram scenes that adds nothing to WScene.
 */
using UnityEngine;

namespace FenvaNix
{
    public abstract class TangramScene : WScene
    {

        #region 构造
        protected TangramScene() : base()
        {

        }
        #endregion

        #region 字段
        #endregion
    }
}
