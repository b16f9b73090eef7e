/*
 * Maps between the line puzzle board and an orthographic camera placed at the origin. ReSize picks
 * an orthographic size that fits the whole board plus a margin. GetRow and GetColumn turn world
 * positions into grid indices using the same centered layout as cell placement.
 */
using UnityEngine;

namespace FenvaNix
{
    /// <summary>
    /// 连线关卡的正交相机，中心在原点，按关卡大小缩放
    /// </summary>
    public class LineGamingCamera : WCamera
    {
        private const float Margin = 0.5f;

        private LineGamingScene _scene;

        public LineGamingCamera(Camera cam, LineGamingScene scene) : base(cam)
        {
            _scene = scene;
            camera.orthographic = true;
            transform.position = new Vector3(0, 0, -10);
        }

        /// <summary>
        /// 让整个棋盘落在屏幕内
        /// </summary>
        public void ReSize(BaseLevelData levelData)
        {
            float halfWidth = levelData.width2height.x * levelData.row2column.y / 2 + Margin;
            float halfHeight = levelData.width2height.y * levelData.row2column.x / 2 + Mathf.Abs(MyDefine.Line_Map_Offset.y) + Margin;
            // Orthographic size is half the visible height, so halfWidth is converted to the
            // height that width needs at the screen's aspect. Half-width 3.5 on a 1080x1920 screen
            // needs 3.5 * 1920 / 1080 ≈ 6.22, and the larger of that and halfHeight wins.
            camera.orthographicSize = Mathf.Max(halfWidth * Screen.height / Screen.width, halfHeight);
        }

        /// <summary>
        /// 世界坐标所在的行，correct 时限制在棋盘内
        /// </summary>
        public int GetRow(Vector3 worldPos, bool correct)
        {
            BaseLevelData levelData = _scene.currentLevelRowData;
            float top = MyDefine.Line_Map_Offset.y + levelData.width2height.y * levelData.row2column.x / 2;
            // Rows count down from the board's top edge: with top 2.5 and cell height 1, y 0.3
            // gives floor(2.2) = 2.
            int row = Mathf.FloorToInt((top - worldPos.y) / levelData.width2height.y);
            // Without correct, positions off the board give -1 or indices past the last row.
            return correct ? Mathf.Clamp(row, 0, Mathf.CeilToInt(levelData.row2column.x) - 1) : row;
        }

        /// <summary>
        /// 世界坐标所在的列，correct 时限制在棋盘内
        /// </summary>
        public int GetColumn(Vector3 worldPos, bool correct)
        {
            BaseLevelData levelData = _scene.currentLevelRowData;
            float left = MyDefine.Line_Map_Offset.x - levelData.width2height.x * levelData.row2column.y / 2;
            int column = Mathf.FloorToInt((worldPos.x - left) / levelData.width2height.x);
            return correct ? Mathf.Clamp(column, 0, Mathf.CeilToInt(levelData.row2column.y) - 1) : column;
        }
    }
}
