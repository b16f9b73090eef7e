/*
 * Builds one draggable tangram piece from a ColorfillSheetData row. It turns the polygon
 * coordinates into a mesh, a textured material and a matching PolygonCollider2D, registers the
 * collider with the owning TangramMainPanel, and converts the correct position into Panel_bottom
 * coordinates. Pointer down records the prior position, scale and state, and the piece then
 * follows the finger each fixed update. Pointer up snaps it to the target within 40 units and
 * reports success; otherwise it tweens back to its bottom slot and reports failure. Guide mode
 * allows only the selected piece and notifies TangramGuidePanel.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace FenvaNix
{
    public class TangramComponent : WPoolUIComponent
    {
        public enum TangramState
        {
            Bottom,
            Stage
        }

        /// <summary>
        /// Maximum anchored distance from the target at which a drop counts as placed.
        /// </summary>
        private const float _snapDistance = 40f;
        private const float _backTime = 0.2f;

        private TangramMainPanel _owner;
        private RectTransform _panelBottom;
        private GameObject _renderClone;
        private float _maxX;
        private Vector2 _center;
        private Vector2 _tipPos;
        private Vector3 _smallPos;
        /// <summary>
        /// Bottom-slot position and scale, set through SetSmallPos and SetSmallScale and restored
        /// by ResetToOriginalPos.
        /// </summary>
        private float _smallScale = 1f;
        /// <summary>
        /// Kept for the whole drag so the piece keeps the same offset from the finger.
        /// </summary>
        private Vector2 _dragOffset;
        private bool _bIsDraging;

        public TangramComponent(TangramMainPanel owner, RectTransform panelBottom, RectTransform panelMiddle, int tangramId, string texPath, string bgTexPath, Vector3 color, int order)
            : base("colorfill/cfpanel_item", panelBottom)
        {
            _owner = owner;
            _panelBottom = panelBottom;
            ColorfillRowData rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ColorfillSheetData>().GetRowData(tangramId);

            //多边形顶点，首尾相同
            List<BaseIntList> data = rowData.jigsaw_coordinates;
            // points feed the collider and vertices feed the mesh; both keep the repeated closing
            // vertex.
            Vector2[] points = new Vector2[data.Count];
            Vector3[] vertices = new Vector3[data.Count];
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < data.Count; i++)
            {
                points[i] = new Vector2(data[i].list[0], data[i].list[1]);
                vertices[i] = points[i];
                min = new Vector2(Mathf.Min(min.x, points[i].x), Mathf.Min(min.y, points[i].y));
                max = new Vector2(Mathf.Max(max.x, points[i].x), Mathf.Max(max.y, points[i].y));
            }
            _maxX = max.x;
            // Bounding-box center: points spanning x 0..100 and y 0..60 give (50, 30).
            _center = (min + max) / 2f;

            // A closed list of n entries holds n - 1 distinct vertices, which triangulate into n -
            // 3 triangles. A square stored as 5 points needs 2 triangles, so the first 6 indices
            // are read from render_information. Fewer than 3 entries make the length negative and
            // throw.
            int[] triangles = new int[(data.Count - 1 - 2) * 3];
            for (int i = 0; i < triangles.Length; i++)
            {
                triangles[i] = rowData.render_information[i];
            }
            MeshFilter meshFilter = GetComponentInNode<MeshFilter>("Render");
            // Accessing meshFilter.mesh gives this object its own mesh instance. Clearing drops
            // the old data, and vertices go in before triangles because Unity checks triangle
            // indices against the current vertex array.
            meshFilter.mesh.Clear();
            meshFilter.mesh.vertices = vertices;
            meshFilter.mesh.triangles = triangles;
            _renderClone = meshFilter.gameObject;

            // Accessing .material likewise returns a per-object instance, so these settings do not
            // change other pieces sharing the prefab.
            Material material = _renderClone.GetComponent<MeshRenderer>().material;
            material.SetTexture("_MainTex", WEntry.instance.GetLogic<WTexturePool>().GetObjectSync<Texture2D>(texPath));
            material.SetTexture("_BgTex", WEntry.instance.GetLogic<WTexturePool>().GetObjectSync<Texture2D>(bgTexPath));
            material.SetColor("_Color", new Color(color.x, color.y, color.z));

            PolygonCollider2D polygonCollider = GetComponentInNode<PolygonCollider2D>("cfpanel_item");
            polygonCollider.points = points;
            // The owner receives the piece while the constructor is still running, before _tipPos
            // and the object name are set.
            _owner.OnTangramComponentInitCom(this, polygonCollider);

            //大图位置在 Panel_middle 中，换算到 Panel_bottom 下
            _tipPos = ToAnchoredPos(_panelBottom.InverseTransformPoint(panelMiddle.TransformPoint(rowData.correct_coordinates)));
            gameObject.name = "tangram_" + order;
        }

        public TangramState CurTangramState { get; set; }
        public Vector2 LastStepPos { get; private set; }
        public Vector3 LastStepScale { get; private set; }
        public TangramState LastTangramState { get; private set; }
        public bool BIsTiped { get; private set; }
        public bool BIsGuideMode { get; set; }
        public bool BIsGuideSelect { get; set; }

        public Vector2 TipPos
        {
            get { return _tipPos; }
        }

        public Vector3 SmallPos
        {
            get { return _smallPos; }
        }

        public GameObject RenderClone
        {
            get { return _renderClone; }
        }

        public float GetMaxX()
        {
            return _maxX;
        }

        public void SetSmallPos(Vector3 pos)
        {
            _smallPos = pos;
        }

        public void SetSmallScale(float scale)
        {
            _smallScale = scale;
        }

        public void ResetToOriginalPos(bool bAnim)
        {
            CurTangramState = TangramState.Bottom;
            if (bAnim)
            {
                rectTf.DOAnchorPos(_smallPos, _backTime);
                rectTf.DOScale(_smallScale, _backTime);
            }
            else
            {
                rectTf.anchoredPosition3D = _smallPos;
                rectTf.localScale = Vector3.one * _smallScale;
            }
        }

        public void OnPointerDownCB()
        {
            // Pieces placed by a tip stay fixed, and in guide mode only the guide-selected piece
            // can be picked up.
            if (BIsTiped || (BIsGuideMode && !BIsGuideSelect))
            {
                return;
            }
            // DOKill(true) completes running tweens, so a piece still returning is read at its
            // final slot position and scale.
            rectTf.DOKill(true);
            LastStepPos = rectTf.anchoredPosition;
            LastStepScale = rectTf.localScale;
            LastTangramState = CurTangramState;

            //底部拿起的放大并居中到手指
            Vector2 fingerPos = GetFingerPos();
            // A piece already on stage keeps its grab point. One taken from the bottom is offset
            // by -_center: with center (50, 30), its anchored position lands 50 left of and 30
            // below the finger.
            _dragOffset = CurTangramState == TangramState.Stage ? LastStepPos - fingerPos : -_center;
            // Scale jumps to 1 because the bottom slot may show the piece at _smallScale.
            rectTf.localScale = Vector3.one;
            rectTf.anchoredPosition = fingerPos + _dragOffset;
            _bIsDraging = true;
            if (BIsGuideMode)
            {
                WEntry.instance.GetManager<UIManager>().GetPanel<TangramGuidePanel>().OnBeginDragCorrectTangram();
            }
        }

        public void OnPointerUpCB()
        {
            // Ignores an up with no accepted down, such as after a blocked pointer down.
            if (!_bIsDraging)
            {
                return;
            }
            _bIsDraging = false;
            rectTf.anchoredPosition = GetFingerPos() + _dragOffset;
            if (BIsGuideMode)
            {
                WEntry.instance.GetManager<UIManager>().GetPanel<TangramGuidePanel>().OnEndDragCorrectTangram();
            }
            // A drop 30 units from _tipPos snaps in; one 41 units away goes back.
            if (Vector2.Distance(rectTf.anchoredPosition, _tipPos) <= _snapDistance)
            {
                rectTf.anchoredPosition = _tipPos;
                CurTangramState = TangramState.Stage;
                _owner.OnPutTangramSuccess(this);
                if (BIsGuideMode)
                {
                    WEntry.instance.GetManager<UIManager>().GetPanel<TangramGuidePanel>().DoNextGuide();
                }
            }
            else
            {
                // ResetToOriginalPos also sets the state to Bottom, so a stage piece dropped off
                // target returns to the bottom too.
                ResetToOriginalPos(true);
                _owner.OnPutTangramFail(this);
            }
        }

        public void OnTip()
        {
            // BIsTiped has a private setter and blocks pickup in OnPointerDownCB, so a tipped
            // piece stays placed.
            BIsTiped = true;
            // Stops tweens where they are instead of completing them, then overrides position and
            // scale directly.
            rectTf.DOKill();
            rectTf.anchoredPosition = _tipPos;
            rectTf.localScale = Vector3.one;
            CurTangramState = TangramState.Stage;
            _owner.OnPutTangramSuccess(this);
        }

        public override void DoFixedUpdate()
        {
            base.DoFixedUpdate();
            if (_bIsDraging)
            {
                rectTf.anchoredPosition = GetFingerPos() + _dragOffset;
            }
        }

        public override void DoDestroy()
        {
            // Tweens are killed before the base destroy so none keeps driving this transform.
            rectTf.DOKill();
            base.DoDestroy();
        }

        private Vector2 GetFingerPos()
        {
            Vector2 localPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_panelBottom, Input.mousePosition, WEntry.instance.GetManager<UIManager>().canvas.worldCamera, out localPos);
            return ToAnchoredPos(localPos);
        }

        //Panel_bottom 本地坐标 转为 本组件的 anchoredPosition
        private Vector2 ToAnchoredPos(Vector2 localPos)
        {
            Rect rect = _panelBottom.rect;
            // Local coordinates are relative to Panel_bottom's pivot. Subtracting rect.min makes
            // them relative to the bottom-left corner, and subtracting size scaled by anchorMin
            // makes them relative to this piece's anchor. For a 1000-wide rect starting at -500
            // with anchor x 0.5, local x 0 becomes 0 + 500 - 500 = 0.
            return localPos - rect.min - Vector2.Scale(rect.size, rectTf.anchorMin);
        }
    }
}
