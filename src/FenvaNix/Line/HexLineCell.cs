/*
 * Draws one hexagonal cell of a line-connecting puzzle in Unity. The constructor loads a hex
 * prefab, and CalculatePosition places the cell on an offset-column grid centred on the origin.
 * InitGameObject caches named child SpriteRenderers (only in a LineGamingScene), reports the
 * object to the scene and calls UpdateSkin. UpdateSkin shows at most one segment sprite toward the
 * next cell, a corner sprite when the cell sits between a previous and next cell, or a rotated
 * small sprite when it is the tail of a line, all tinted by the root cell's type. Directions come
 * from the world positions of neighbouring cells' loaded objects, so those objects must exist when
 * the skin is updated.
 */
using System;
using UnityEngine;
namespace FenvaNix
{
    public class HexLineCell : LineCell
    {
        /// <summary>
        /// Corner sprites for a 120-degree turn, one per orientation. UpdateSkin hides them all,
        /// then DrawHexCorner enables at most one.
        /// </summary>
        protected SpriteRenderer _corner_120_tr;
        protected SpriteRenderer _corner_120_tl;
        protected SpriteRenderer _corner_120_br;
        protected SpriteRenderer _corner_120_bl;
        protected SpriteRenderer _corner_120_top;
        protected SpriteRenderer _corner_120_bottom;

        /// <summary>
        /// Corner sprites for a 60-degree turn. They follow the same rule: all are hidden on each
        /// skin update, and DrawHexCorner re-enables at most one.
        /// </summary>
        protected SpriteRenderer _corner_60_tr;
        protected SpriteRenderer _corner_60_tl;
        protected SpriteRenderer _corner_60_br;
        protected SpriteRenderer _corner_60_bl;
        protected SpriteRenderer _corner_60_left;
        protected SpriteRenderer _corner_60_right;


        /// <summary>
        /// Segment sprites toward the four diagonal neighbours. The vertical directions use the
        /// base class's _topRender and _downRender, so UpdateSkin chooses among six segment
        /// sprites.
        /// </summary>
        protected SpriteRenderer _trRender;
        protected SpriteRenderer _tlRender;
        protected SpriteRenderer _blRender;
        protected SpriteRenderer _brRender;

        public const float HEX_WIDTH = 1.75f;
        /// <summary>
        /// Vertical step between rows in CalculatePosition. The literal 0.75 used there for odd
        /// columns equals half of it.
        /// </summary>
        public const float HEX_HEIGHT = 1.5f;

        public const float HEX_SIDE_LEN = 0.867052f;

        public event Action<HexLineCell> onMouseOver;
        public event Action<HexLineCell> onMouseLeave;

        /// <summary>
        /// The getter always builds "row-column" from the indices (row 2, column 5 gives "2-5").
        /// The setter writes base.name, which this getter never reads back.
        /// </summary>
        public override string name
        {
            get
            {
                return row + "-" + column;
            }

            set
            {
                base.name = value;
            }
        }



        /// <summary>
        /// Starts loading the hex prefab from its asset bundle. The renderer fields stay null until
        /// InitGameObject runs.
        /// </summary>
        public HexLineCell(int index, int row, int column, LineScene scene) : base(index, row, column, scene)
        {
            LoadGameObject("bundle_resources/assets/wmodels/line_action/hex_block.prefab.bundle", false);
        }



        /// <summary>
        /// Each cell gets its own LineCellMachine bound to this instance.
        /// </summary>
        protected override WEntityMachine CreateMachine()
        {
            return new LineCellMachine(this);
        }

        /// <summary>
        /// Positions the cell only when the scene is a LineGamingScene whose current level data is
        /// hex-row data. Otherwise the transform is left untouched and EnableShow is not changed.
        /// </summary>
        protected override void CalculatePosition()
        {
            if (scene is LineGamingScene)
            {
                LineGamingScene lineGamingScene = scene as LineGamingScene;
                Line_level_hexesRowData levelData = lineGamingScene.currentLevelRowData as Line_level_hexesRowData;
                if (levelData != null)
                {
                    Vector3 totalwh = Vector3.zero;
                    // Half the span between the first and last column centres, using
                    // width2height.x as the per-column size; for example x = 2 and 5 columns give
                    // 2*5/2 - 2/2 = 4. totalwh.y is computed the same way from width2height.y and
                    // the row count.
                    totalwh.x = (levelData.width2height.x * levelData.row2column.y) / 2 - levelData.width2height.x / 2;
                    totalwh.y = (levelData.width2height.y * levelData.row2column.x) / 2 - levelData.width2height.y / 2;
                    // Actual column spacing. With the 0.75 shift it puts diagonal neighbours at
                    // atan(0.75/1.308526) ≈ 29.8 degrees from horizontal, inside the 20–40 degree
                    // bands used by UpdateSkin.
                    float hexWidth = 1.308526f;
                    float oddOffsetY = 0.75f;
                    // Rows go downward by HEX_HEIGHT and odd columns move up by half a row. With
                    // totalwh.x = 4, column 3 and row 2 sit at x = -4 + 3*1.308526 ≈ -0.07 and y =
                    // totalwh.y - 3 + 0.75. Note that the x start uses width2height.x while the
                    // step uses hexWidth.
                    this.transform.position = new Vector3(-totalwh.x + hexWidth * column, totalwh.y - row * HEX_HEIGHT + (column % 2 == 1 ? oddOffsetY : 0), 0);

                    // Cells whose index is listed in the level's deleteIndex are hidden. An index
                    // of -1 is only logged, and the cell stays visible.
                    if (index != -1)
                    {
                        if (levelData.deleteIndex.Contains(index))
                        {
                            this.EnableShow = false;
                        }
                    }
                    else
                    {
                        Debug.LogError("unknown cell index  " + index);
                    }

                }

            }
        }
        /// <summary>
        /// Wires up the loaded prefab. The child lookups and scene callback run only in a
        /// LineGamingScene, so in other scenes the extra renderers stay null and UpdateSkin does
        /// nothing.
        /// </summary>
        protected override void InitGameObject()
        {
            base.InitGameObject();
            // Tags the prefab's parent object as a line object.
            MyTools.SetTag(loadGameobject.transform.parent.gameObject, MyDefine.Tag_Line, true);
            if (scene is LineGamingScene)
            {
                // Each of these children must exist in the prefab under exactly this name.
                // Otherwise Find yields null and GetComponent throws.
                _corner_120_tr = (loadGameobject.transform.Find("corner_120_tr")).GetComponent<SpriteRenderer>();
                _corner_120_tl = loadGameobject.transform.Find("corner_120_tl").GetComponent<SpriteRenderer>();
                _corner_120_br = loadGameobject.transform.Find("corner_120_br").GetComponent<SpriteRenderer>();
                _corner_120_bl = loadGameobject.transform.Find("corner_120_bl").GetComponent<SpriteRenderer>();
                _corner_120_top = loadGameobject.transform.Find("corner_120_top").GetComponent<SpriteRenderer>();
                _corner_120_bottom = loadGameobject.transform.Find("corner_120_bottom").GetComponent<SpriteRenderer>();

                _corner_60_bl = loadGameobject.transform.Find("corner_60_bl").GetComponent<SpriteRenderer>();
                _corner_60_br = loadGameobject.transform.Find("corner_60_br").GetComponent<SpriteRenderer>();
                _corner_60_tl = loadGameobject.transform.Find("corner_60_tl").GetComponent<SpriteRenderer>();
                _corner_60_tr = loadGameobject.transform.Find("corner_60_tr").GetComponent<SpriteRenderer>();
                _corner_60_left = loadGameobject.transform.Find("corner_60_left").GetComponent<SpriteRenderer>();
                _corner_60_right = loadGameobject.transform.Find("corner_60_right").GetComponent<SpriteRenderer>();

                _trRender = loadGameobject.transform.Find("tr").GetComponent<SpriteRenderer>();
                _tlRender = loadGameobject.transform.Find("tl").GetComponent<SpriteRenderer>();
                _blRender = loadGameobject.transform.Find("bl").GetComponent<SpriteRenderer>();
                _brRender = loadGameobject.transform.Find("br").GetComponent<SpriteRenderer>();

                LineGamingScene gamingScene = scene as LineGamingScene;
                // The scene is notified only after every renderer has been cached, so it may
                // already rely on them.
                gamingScene.OnLineCellCreateCom(loadGameobject, this);
            }

            // Applies EnableShow, so cells listed in deleteIndex stay inactive.
            loadGameobject.gameObject.SetActive(EnableShow);
            // Hex neighbours in this layout lie at about ±30, ±90 and ±150 degrees and never
            // directly sideways, so the horizontal segment sprites stay off.
            _leftRender.enabled = false;
            _rightRender.enabled = false;
            UpdateSkin();
        }

        protected override void CleanGameObject()
        {
            _corner_120_tr = null;
            _corner_120_tl = null;
            _corner_120_br = null;
            _corner_120_bl = null;
            _corner_120_top = null;
            _corner_120_bottom = null;

            _corner_60_bl = null;
            _corner_60_br = null;
            _corner_60_tl = null;
            _corner_60_tr = null;
            _corner_60_left = null;
            _corner_60_right = null;

            _trRender = null;
            _tlRender = null;
            _blRender = null;
            _brRender = null;
            base.CleanGameObject();
        }

        /// <summary>
        /// Rebuilds the cell's visuals from its link state (preCell, nextCell, cellType, rootCell).
        /// It first turns off every direction sprite, so only the sprite matching the current links
        /// remains visible.
        /// </summary>
        public override void UpdateSkin()
        {
            // _corner_120_bl is set only on the LineGamingScene path, so this check also skips
            // cells whose child renderers were never looked up.
            if (loadGameobject != null && _corner_120_bl != null)
            {
                _bigRender.enabled = cellType != CellType.Skin_None;
                _lightRender.enabled = false;
                // The small sprite marks the open tail of a line: a linked previous cell, no next
                // cell, and no cell type of its own.
                _smallRender.enabled = (preCell != null && nextCell == null && cellType == CellType.Skin_None);

                _corner_120_br.enabled = false;
                _corner_120_bl.enabled = false;
                _corner_120_tr.enabled = false;
                _corner_120_tl.enabled = false;
                _corner_120_top.enabled = false;
                _corner_120_bottom.enabled = false;

                _corner_60_bl.enabled = false;
                _corner_60_br.enabled = false;
                _corner_60_tl.enabled = false;
                _corner_60_tr.enabled = false;
                _corner_60_left.enabled = false;
                _corner_60_right.enabled = false;

                _topRender.enabled = false;
                _downRender.enabled = false;
                _blRender.enabled = false;
                _brRender.enabled = false;
                _trRender.enabled = false;
                _tlRender.enabled = false;
                // The small sprite is rotated to face back along the incoming direction from
                // preCell. An angle outside every band leaves its previous rotation unchanged.
                if (_smallRender.enabled)
                {
                    float angle = GetAngle(preCell, this);
                    // Bands centred on the six neighbour directions: about 30, 90 and 150 degrees
                    // above horizontal and -30, -90 and -150 below. For example, a preCell
                    // straight below gives 90 and rotation 0, and a preCell straight above gives
                    // -90 and rotation 180.
                    if (angle >= 20 && angle < 40)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.forward * -60;
                    }
                    else if (angle >= 85 && angle < 95)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.zero;
                    }
                    else if (angle >= 140 && angle < 160)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.forward * 60;
                    }
                    else if (angle >= -160 && angle <= -140)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.forward * 120;
                    }
                    else if (angle >= -95 && angle <= -85)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.forward * 180;
                    }
                    else if (angle >= -40 && angle <= -20)
                    {
                        _smallRender.transform.localEulerAngles = Vector3.forward * 240;
                    }

                }
                else if (nextCell != null)
                {
                    // Shows the segment sprite pointing from this cell toward nextCell, using the
                    // same six angle bands as above.
                    float angle = GetAngle(this, nextCell);
                    if (angle >= 20 && angle < 40)
                    {
                        _trRender.enabled = true;
                    }
                    else if (angle >= 85 && angle < 95)
                    {
                        _topRender.enabled = true;
                    }
                    else if (angle >= 140 && angle < 160)
                    {
                        _tlRender.enabled = true;
                    }
                    else if (angle >= -160 && angle <= -140)
                    {
                        _blRender.enabled = true;
                    }
                    else if (angle >= -95 && angle <= -85)
                    {
                        _downRender.enabled = true;
                    }
                    else if (angle >= -40 && angle <= -20)
                    {
                        _brRender.enabled = true;
                    }
                    // A corner is drawn only for a middle cell of the line, which has both
                    // neighbours.
                    if (preCell != null)
                    {
                        DrawHexCorner(preCell, this, nextCell);
                    }
                }
                // The question sprite follows whether a twinkle sequence is currently assigned.
                _qustionRender.enabled = TwinkleSequence != null;
                // The star is shown only on a typed cell that is marked as a hint.
                _starRender.enabled = cellType != CellType.Skin_None && IsHint;

                // Rescales the predecessor's segment sprite that points in the same direction as
                // this cell's outgoing segment: diagonals become 1.05 long and verticals are reset
                // to 1. The cast assumes preCell is also a HexLineCell.
                if (preCell != null)
                {
                    HexLineCell pl = preCell as HexLineCell;
                    if (_topRender.enabled || _downRender.enabled)
                    {
                        SetCellRenderLen(pl._topRender, 1);
                        SetCellRenderLen(pl._downRender, 1);
                    }
                    else if (_brRender.enabled)
                    {
                        SetCellRenderLen(pl._brRender, 1.05f);
                    }
                    else if (_blRender.enabled)
                    {
                        SetCellRenderLen(pl._blRender, 1.05f);
                    }
                    else if (_trRender.enabled)
                    {
                        SetCellRenderLen(pl._trRender, 1.05f);
                    }
                    else if (_tlRender.enabled)
                    {
                        SetCellRenderLen(pl._tlRender, 1.05f);
                    }
                }
                // Every line sprite takes its colour from the root cell's type, or Skin_None when
                // there is no root. The whole line therefore shares one colour.
                CellType ct = rootCell == null ? CellType.Skin_None : rootCell.cellType;
                SpriteRenderer rootCellRender = _bigRender;
                {
                    _downRender.color = _topRender.color =
                    _rightRender.color = _leftRender.color =
                    _corner_120_bottom.color = _corner_120_top.color =
                    _corner_120_bl.color = _corner_120_br.color =
                    _corner_120_tl.color = _corner_120_tr.color =
                    _corner_60_bl.color = _corner_60_br.color =
                    _corner_60_tl.color = _corner_60_tr.color =
                    _corner_60_left.color = _corner_60_right.color =
                    _brRender.color = _blRender.color =
                     _tlRender.color = _trRender.color =
                    _smallRender.color = rootCellRender.color = MyTools.GetColorByCellType(ct, 1f);
                    _lightRender.color = MyTools.GetColorByCellType(ct, 1f);
                    // This overrides the earlier false, so the light sprite ends up shown whenever
                    // the cell has at least one linked neighbour.
                    _lightRender.enabled = preCell != null || nextCell != null;
                }

            }

        }
        /// <summary>
        /// Replaces the whole local scale, so x and z are always forced back to 1 while y stretches
        /// the sprite along its length.
        /// </summary>
        private void SetCellRenderLen(SpriteRenderer render, float len)
        {
            render.transform.localScale = new Vector3(1, len, 1);
        }
        /// <summary>
        /// Returns the signed angle in degrees, in the range -180 to 180 with counter-clockwise
        /// positive, from the +x axis to the direction from the first cell to the second. Both
        /// cells must have loaded objects.
        /// </summary>
        public float GetAngle(LineCell lineCell_1, LineCell lineCell_2)
        {
            Vector2 pos_1 = lineCell_1.loadGameobject.transform.position;
            Vector2 pos_2 = lineCell_2.loadGameobject.transform.position;
            Vector2 vector2 = (pos_2 - pos_1).normalized;
            return Vector2.SignedAngle(Vector2.right, vector2);
        }


        /// <summary>
        /// 画转角
        /// </summary>
        public void DrawHexCorner(LineCell preCell, LineCell midCell, LineCell nextCell)
        {
            // Chooses one corner sprite from the unsigned angle at the middle cell between the
            // directions toward the previous and next cells. Angles outside the 55–65 and 115–125
            // bands draw nothing; a straight line, for example, gives 180.
            Vector2 posLeft = preCell.loadGameobject.transform.position;
            Vector2 posMid = midCell.loadGameobject.transform.position;
            Vector2 posRight = nextCell.loadGameobject.transform.position;
            Vector2 vec2left = (posLeft - posMid).normalized;
            Vector2 vec2right = (posRight - posMid).normalized;
            // Vector2.Angle is unsigned (0 to 180), so left and right are told apart only by the
            // position comparisons below.
            float angle = Vector2.Angle(vec2left, vec2right);
            //60度
            if (55 <= angle && angle <= 65)
            {
                // Same x as the middle cell, tested with Mathf.Approximately, means a vertical
                // neighbour. Strictly smaller or larger x means a diagonal neighbour on that side.
                if (posLeft.x < posMid.x)
                {
                    // Two neighbours on the same side, for example upper-left at 150 degrees and
                    // lower-left at -150, enclose 60 degrees and use the side corner.
                    if (posRight.x < posMid.x)//right<mid
                    {
                        if (posRight.x < posMid.x)
                        {
                            _corner_60_left.enabled = true;
                        }
                    }
                    else if (Mathf.Approximately(posRight.x, posMid.x)) //right==mid
                    {
                        // Example: previous cell upper-left and next cell straight above gives 60
                        // degrees; the next cell's y (mid + 1.5) is above the previous cell's (mid
                        // + 0.75), so _corner_60_tl is chosen.
                        if (posRight.y > posLeft.y)
                        {
                            _corner_60_tl.enabled = true;
                        }
                        else
                        {
                            _corner_60_bl.enabled = true;
                        }
                    }
                    else//right>mid
                    {
                        Debug.LogError("error pos relation" + posRight + "  " + posMid);
                    }
                }
                else if (Mathf.Approximately(posLeft.x, posMid.x))
                {
                    // The previous cell is directly above or below, and the next cell's side and
                    // its height relative to the previous cell pick the corner.
                    if (posRight.x > posMid.x)
                    {
                        if (posRight.y < posLeft.y)
                        {
                            _corner_60_tr.enabled = true;
                        }
                        else
                        {
                            _corner_60_br.enabled = true;
                        }
                    }
                    else if (Mathf.Approximately(posRight.x, posMid.x))
                    {
                        Debug.LogError("error pos relation" + posRight + "  " + posMid);
                    }
                    else
                    {
                        if (posRight.y < posLeft.y)
                        {
                            _corner_60_tl.enabled = true;
                        }
                        else
                        {
                            _corner_60_bl.enabled = true;
                        }
                    }
                }
                else if (posLeft.x > posMid.x)
                {
                    if (posRight.x > posMid.x)
                    {
                        _corner_60_right.enabled = true;
                    }
                    else if (Mathf.Approximately(posRight.x, posMid.x))
                    {
                        if (posRight.y > posLeft.y)
                        {
                            _corner_60_tr.enabled = true;
                        }
                        else
                        {
                            _corner_60_br.enabled = true;
                        }
                    }
                    else
                    {
                        Debug.LogError("error pos relation" + posRight + "  " + posMid);
                    }
                }
                else
                {
                    Debug.LogError("unknown pos relations " + posLeft + "  " + posMid);
                }


            }
            else if (115 <= angle && angle <= 125)
            {
                // Example for the 120-degree band: previous cell lower-left (-150 degrees) and
                // next cell straight above (90) enclose 120. posLeft.x is less than posMid.x, the
                // x values of next and middle are equal, and next is higher, so _corner_120_tl is
                // chosen.
                if (posLeft.x < posMid.x)
                {
                    if (posRight.x > posMid.x)//right>mid
                    {
                        // Previous and next cells lie on opposite sides, and the next cell's
                        // height relative to the middle chooses the top or bottom corner.
                        if (posRight.y > posMid.y)
                        {
                            _corner_120_top.enabled = true;
                        }
                        else
                        {
                            _corner_120_bottom.enabled = true;
                        }
                    }
                    else if (Mathf.Approximately(posRight.x, posMid.x)) //right==mid
                    {
                        if (posRight.y > posMid.y)
                        {
                            _corner_120_tl.enabled = true;
                        }
                        else
                        {
                            _corner_120_bl.enabled = true;
                        }
                    }
                    else//right<mid
                    {
                        Debug.LogError("error pos relation" + posRight + "  " + posMid);
                    }
                }
                else if (Mathf.Approximately(posLeft.x, posMid.x))
                {
                    if (posRight.x > posMid.x)
                    {
                        if (posRight.y < posLeft.y)
                        {
                            _corner_120_tr.enabled = true;
                        }
                        else
                        {
                            _corner_120_br.enabled = true;
                        }
                    }
                    else if (Mathf.Approximately(posRight.x, posMid.x))
                    {
                        Debug.LogError("error pos relation" + posRight + "  " + posMid);
                    }
                    else
                    {
                        if (posRight.y < posLeft.y)
                        {
                            _corner_120_tl.enabled = true;
                        }
                        else
                        {
                            _corner_120_bl.enabled = true;
                        }
                    }
                }
                else if (posLeft.x > posMid.x)
                {
                    if (posRight.x > posMid.x)
                    {
                        // Two right-side diagonals enclose 60 degrees, not 120, so reaching this
                        // case with both neighbours to the right is only logged.
                        Debug.LogError("error pos relation" + posRight + "  " + posMid);
                    }
                    else if (Mathf.Approximately(posRight.x, posMid.x))
                    {
                        if (posRight.y > posMid.y)
                        {
                            _corner_120_tr.enabled = true;
                        }
                        else
                        {
                            _corner_120_br.enabled = true;
                        }
                    }
                    else
                    {
                        if (posRight.y > posMid.y)
                        {
                            _corner_120_top.enabled = true;
                        }
                        else
                        {
                            _corner_120_bottom.enabled = true;
                        }
                    }
                }

            }
        }
    }
}
