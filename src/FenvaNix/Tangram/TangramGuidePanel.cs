/*
 * Runs the tangram tutorial. BeginGuide takes a list of TangramComponent pieces and queues one
 * step per piece: a finger path from the piece's small position to its tip position, and a hidden
 * clone placed at the tip position. It then starts the first step. DoNextGuide removes the
 * previous step's clone and tweens, shows the next step's looping finger drag and pulsing clone,
 * and reports success to the scene once the queue is empty. ResetFinger, also run by Close, kills
 * the tweens, returns the finger to this panel and destroys every remaining clone.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


namespace FenvaNix
{
    public class TangramGuidePanel : WPanel, IGuide
    {
        private TangramGamingScene _curScene;
        private TangramMainPanel _tangramMainPanel;

        private Image _fingerImage;

        private RectTransform _selfPanel;
        
        private List<TangramComponent> _guideTangramList = new List<TangramComponent>();

        private Queue<TangramGuideInfo> _guideInfoQueue=new Queue<TangramGuideInfo>();

        private TangramGuideInfo _curTangramGuideInfo;

        private Tween _fingerDragTween;

        private Tween _colorFadeTween;

        /// <summary>
        /// Tracks every clone still alive so ResetFinger can destroy the ones whose steps never
        /// ran; CleanBeforeGuide removes each clone from it as it destroys it.
        /// </summary>
        private List<MeshRenderer> _cloneMeshList = new List<MeshRenderer>();

        public TangramGuidePanel() : base("tangram_guide_panel",int.MinValue)
        {

        }
        
        public override void DoStart()
        {
            base.DoStart();

            _fingerImage = GetComponentInNode<Image>("Image_finger");
            _selfPanel = GetComponentInNode<RectTransform>("tangram_guide_panel");

            _curScene = WEntry.instance.GetManager<SceneManager>().GetLogic<TangramGamingScene>();
            _tangramMainPanel=WEntry.instance.GetManager<UIManager>().GetPanel<TangramMainPanel>();

            ShowFingerImg(false);
        }

        public void BeginGuide(params object[] tangramComponentInfo)
        {
            // The first argument must be a List<TangramComponent>; any other value makes the cast
            // throw.
            _guideTangramList = (List<TangramComponent>) tangramComponentInfo[0];
            _guideInfoQueue.Clear();
            foreach (TangramComponent tangram in _guideTangramList)
            {
                // Every piece is put in guide mode up front, and each clone is made now but kept
                // inactive until its step.
                tangram.BIsGuideMode = true;
                _guideInfoQueue.Enqueue(new TangramGuideInfo(tangram, tangram.SmallPos, tangram.TipPos, CreateCloneRender(tangram.RenderClone, tangram.TipPos)));
            }

            _fingerImage.gameObject.SetActive(true);
            // The finger is moved under Panel_bottom, the same parent the clones use, where the
            // step positions are applied as anchored positions.
            _fingerImage.rectTransform.SetParent(_tangramMainPanel.Panel_bottom);
            _fingerImage.transform.localScale = Vector3.one;
            _fingerImage.transform.localPosition = new Vector3(_fingerImage.transform.position.x,_fingerImage.transform.position.y, -3f);

            DoNextGuide();
        }


        private MeshRenderer CreateCloneRender(GameObject go, Vector2 pos)
        {
            GameObject tangramCloneGb = GameObject.Instantiate(go);
            tangramCloneGb.name = "ggg ";
            if (null == tangramCloneGb)
            {
                Debug.LogError("复制失败");
            }

            tangramCloneGb.transform.parent = _tangramMainPanel.Panel_bottom;
            tangramCloneGb.transform.localScale = Vector3.one;
            tangramCloneGb.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, -1f);
            tangramCloneGb.SetActive(false);

            var render = tangramCloneGb.GetComponent<MeshRenderer>();
            _cloneMeshList.Add(render);
            return render;
        }


        public void DoNextGuide()
        {
            CleanBeforeGuide();
            if (_guideInfoQueue.Count==0)
            {
                ShowFingerImg(false);
                // An empty queue ends the guide: the finger hides and the scene's success runs,
                // even when BeginGuide got an empty list.
                _curScene.OnGameSuccess();
                return;
            }

            _curTangramGuideInfo = _guideInfoQueue.Dequeue();
            _curTangramGuideInfo.Tangram.BIsGuideSelect = true;
            _fingerImage.rectTransform.anchoredPosition = _curTangramGuideInfo.FingerDragBeginPos;
            // Loops forever with DOTween's default restart, so the finger jumps back to the start
            // every 2 seconds.
            _fingerDragTween = _fingerImage.rectTransform.DOAnchorPos(_curTangramGuideInfo.FingerDragEndPos, 2f).SetEase(Ease.Linear)
                                .SetLoops(-1);
           
            _curTangramGuideInfo.CloneRender.gameObject.SetActive(true);
            // The clone material's _AlphaValue goes from 0 to 1 over one second and back, without
            // end; only the current step's clone is animated.
            _colorFadeTween=DOVirtual.Float(0,1,1,(alpha)=> _curTangramGuideInfo.CloneRender.material.SetFloat("_AlphaValue",alpha))
                                .SetEase(Ease.Linear)
                                .SetLoops(-1, LoopType.Yoyo);
        }

        private void CleanBeforeGuide()
        {           
            if (_curTangramGuideInfo!=null)
            {
                 _curTangramGuideInfo.Tangram.BIsGuideSelect = false;
                // Removing it from the list keeps ResetFinger from destroying it a second time.
                _cloneMeshList.Remove(_curTangramGuideInfo.CloneRender);
                GameObject.Destroy(_curTangramGuideInfo.CloneRender.gameObject);               
            }
            if (_fingerDragTween!=null)
            {
                // Kill(false) stops the tween where it is, without jumping to its end.
                _fingerDragTween.Kill(false);
            }
            if (_colorFadeTween!=null)
            {
                _colorFadeTween.Kill(false);
            }
           
           
        }
       

        public void ResetFinger()
        {
            if (_fingerDragTween!=null) _fingerDragTween.Kill(false);
            if (_colorFadeTween!=null) _colorFadeTween.Kill(false);
            _fingerImage.rectTransform.SetParent(_selfPanel);
            _fingerImage.gameObject.SetActive(false);

            foreach (MeshRenderer mr in _cloneMeshList)
            {
                GameObject.Destroy(mr.gameObject);
            }
            _cloneMeshList.Clear();

            // Clearing the current step keeps the next CleanBeforeGuide from touching a clone
            // already destroyed here.
            _curTangramGuideInfo = null;
        }

        private void ShowFingerImg(bool enable)
        {
            if (null != _fingerImage)
                _fingerImage.gameObject.SetActive(enable);
        }

        /// <summary>
        /// The finger hides while the player drags the correct piece and comes back when the drag
        /// ends.
        /// </summary>
        public void OnBeginDragCorrectTangram()
        {
            ShowFingerImg(false);
        }

        public void OnEndDragCorrectTangram()
        {
            ShowFingerImg(true);
        }

        public override void DoUpdate()
        {           
            base.DoUpdate();
        }

        public override void Close(bool direct = false)
        {
            ResetFinger();
            base.Close(direct);
        }

        public void EndGuide(params object[] endInfo)
        {
        }


        private class TangramGuideInfo
        {
            public Vector2 FingerDragBeginPos;
            public Vector2 FingerDragEndPos;
            public MeshRenderer CloneRender;
            public TangramComponent Tangram;

            public TangramGuideInfo(TangramComponent tangram, Vector2 fingerDragBeginPos, Vector2 fingerDragEndPos, MeshRenderer cloneRender)
            {                
                FingerDragBeginPos = fingerDragBeginPos;
                FingerDragEndPos = fingerDragEndPos;
                CloneRender = cloneRender;
                Tangram = tangram;
            }
        }
    }
}
