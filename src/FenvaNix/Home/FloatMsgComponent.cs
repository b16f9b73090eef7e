/*
 * Shows a floating text message that stays fully visible for one second, fades out over two
 * seconds with DOTween, and then parks its GameObject under a pool transform. No method needs to
 * be called after the constructor, because the finished fade calls DoDestroy by itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FenvaNix
{
    public class FloatMsgComponent : WUIComponent
    {  
        private string _content;
        private Transform _poolTf;
        private CanvasGroup _canvas_group;
        private Text _content_tex;

        public FloatMsgComponent(string content, GameObject gb, Transform poolTf) : base(gb) {
            _content = content;
            if (gameObject != null)
            {
                _canvas_group = gameObject.GetComponent<CanvasGroup>();
                if (_canvas_group != null)
                {
                    _canvas_group.alpha = 1;
                    // With SetDelay(1) and a duration of 2, the fade finishes three seconds after
                    // construction. _poolTf is assigned further down, which still works because
                    // the completion callback can only fire after the constructor has returned.
                    _canvas_group.DOFade(0, 2).SetDelay(1).OnComplete(() => { DoDestroy(); });
                }
                _content_tex = GetComponentInNode<Text>("jalvonor_info");
                if (_content_tex != null)
                {
                    _content_tex.text = _content;
                }
            }
            _poolTf = poolTf;
        }
        public override void DoDestroy() {
            if (gameObject != null)
            {
                // The object is reparented under the pool before base cleanup runs, so the object
                // ends up stored in the pool instead of staying in the visible layout.
                gameObject.transform.SetParent(_poolTf);
            }
            base.DoDestroy();
        }
    }
}
