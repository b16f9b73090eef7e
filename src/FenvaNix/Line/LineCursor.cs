
/*
 * A pointer cursor for the line game. On each update where MyTools.TouchIsDown reports a press, it
 * moves to the world point under Input.mousePosition, using the gaming scene's camera. It starts
 * inactive and loads its prefab. It takes the SpriteRenderer from that prefab so its color can be
 * changed.
 */
using UnityEngine;

namespace FenvaNix
{
    /// <summary>
    /// 游戏中的光标
    /// </summary>
    public class LineCursor : LineEntity
    {
        private LineGamingScene _gamingScene;

        private SpriteRenderer _cursorRenderer;

        /// <summary>
        /// The base gets index -1 and cell 0,0. The cursor's position then comes only from the
        /// pointer in DoUpdate, not from the grid.
        /// </summary>
        public LineCursor(LineGamingScene scene)
            : base(-1, 0, 0, scene)
        {
            transform.gameObject.SetActive(false);
            //正在游戏的游戏场景
            _gamingScene = scene;
            //创建光标的显示模型
            this.LoadGameObject("bundle_resources/assets/wmodels/line_action/cursor.prefab.bundle", false);
        }

        //实例化游戏对象
        protected override void InitGameObject()
        {
            base.InitGameObject();
            _cursorRenderer = loadGameobject.GetComponent<SpriteRenderer>();
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
            //鼠标左键按下
            if (MyTools.TouchIsDown())
            {
                //使光标的世界坐标移动到屏幕位置
                transform.position =
                    _gamingScene.gamingCamera.camera.ScreenToWorldPoint(Input.mousePosition);
            }
        }

        public void SetCursorColor(Color32 color)
        {
            // _cursorRenderer is only assigned in InitGameObject, so a color set before the prefab
            // has loaded is dropped.
            if (_cursorRenderer!=null)
            {
                _cursorRenderer.color = color;
            }
        }

        public override void DoDestroy()
        {
            transform.gameObject.SetActive(true);
            base.DoDestroy();
        }
    }
}
