/*
 * Base for panels whose contents depend on a game type. Open reads the type from its first
 * argument when the panel is built to need it. It then runs the layout hook and the skin hook, in
 * that order, for subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    /// <summary>
    /// 
    /// 依赖游戏类型不同,进入不同场景的界面,继承此基类
    /// 
    /// </summary>
    public abstract class PuzzledPanel : WPanel,IPanelStyle
    {

        private EGameType _eGameType;

        private bool _dependEGameType;

        public PuzzledPanel(string prefabName, bool dependEGameType = true, int fixedDepth = int.MinValue) : base(prefabName, fixedDepth)
        {
            _dependEGameType = dependEGameType;
        }
            

        public EGameType eGameType
        {
            get
            {
                return _eGameType;
            }           
        }

        public override  void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);

            if (_dependEGameType)
            {
                if (args != null && args.Length > 0 && args[0] is EGameType)
                {
                    // A missing or wrongly typed argument only logs an error, and eGameType keeps
                    // the value it held before, or its default if the panel never got one.
                    _eGameType = (EGameType)args[0];
                }
                else
                {
                    Debug.LogError("打开 " + GetType() + " 界面,未指定游戏类型参数!");
                }
            }

            SetPanelLayout();

            DrawPanelSkin();
        }


        public virtual void DrawPanelSkin()
        {
        }

        public virtual void SetPanelLayout()
        {
        }
    }
}
