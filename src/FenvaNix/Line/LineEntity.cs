
/*
 * Abstract base for line-game entities. Each one keeps a grid cell (row and column), an index that
 * identifies it within the path, and its scene. All entities are built from the WEntityPool logic.
 * The constructor stores these values and then calls CalculatePosition, so an override can place
 * the entity from them. The base version does nothing.
 */
using UnityEngine;

namespace FenvaNix
{
    /// <summary>
    /// 连线游戏的实体
    /// </summary>
    public abstract class LineEntity : WEntity
    {
        private int _row;//落点行数

        private int _column;//落点列数

        private int _index; //是路径中的第几根骨头,作为实体的唯一标识

        private LineScene _scene;

        private LineGamingScene _gamingScene;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="index">是路径中的第几根骨头,作为实体的唯一标识</param>
        /// <param name="row">落点行数</param>
        /// <param name="column">落点列数</param>
        /// <param name="scene">场景</param>
        public LineEntity(int index, int row, int column, LineScene scene)
          :base(WEntry.instance.GetLogic<WEntityPool>(), false, null)
        {
            // The fields are set before CalculatePosition runs because an override reads them. A
            // derived class's own fields are still unassigned at that point.
            _index = index;
            _row = row;
            _column = column;
            _scene = scene;

            transform.name = name;

            //计算实体在游戏舞台的坐标。
            CalculatePosition();
        }

        public int row { get { return _row; } }

        public int column { get { return _column; } }

        public LineScene scene { get { return _scene; } }

        public int index { get { return _index; } set { _index = value; } }

        /// <summary>
        /// 计算实体在游戏舞台的坐标。
        /// </summary>
        protected virtual void CalculatePosition()
        {

        }

        public override void DoOnGUI()
        {
            base.DoOnGUI();
        }
    }
}
