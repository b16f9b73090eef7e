/*
 * Step-by-step guide for the Pipe tutorial. BeginGuide takes a list of pipes and orders it by grid
 * x. DoNextGuide then enables one pipe at a time, parents the finger image to it and disables all
 * the others. When the steps run out, or the panel closes, ResetFinger moves the finger back under
 * the panel, hides it and rewinds the step index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace FenvaNix
{
    public class PipeGuidePanel : WPanel, IGuide
    {

        private PipeGamingScene _curScene = null;
        private Image _fingerImage = null;
        private RectTransform _selfPanel = null;
        List<PipeItem> _guidePipeList = new List<PipeItem>();
        /// <summary>
        /// -1 means no step is active, so the first DoNextGuide call moves the index to 0.
        /// </summary>
        int _curGuideIndex = -1;
        public PipeGuidePanel() : base("pipe_guide_panel", int.MinValue)
        {
            _curScene = WEntry.instance.GetManager<SceneManager>().GetLogic<PipeGamingScene>();
        }

        public override void DoStart()
        {
            base.DoStart();
            _fingerImage = GetComponentInNode<Image>("Image_finger");
            _selfPanel = GetComponentInNode<RectTransform>("pipe_guide_panel");
        }

        public void BeginGuide(params object[] guideBtnInfo)
        {
            // guideBtnInfo[0] must be a List<PipeItem>. The sort swaps items within that same
            // list, so the caller's list ends up ordered by ascending CurGridPos.x.
            List<PipeItem> pipeList = (List<PipeItem>)guideBtnInfo[0];
            _fingerImage.gameObject.SetActive(true);
            _guidePipeList.Clear();
            for (int i = 0; i < pipeList.Count; i++)
            {
                for (int j = i; j < pipeList.Count; j++)
                {
                    if (pipeList[i].CurGridPos.x > pipeList[j].CurGridPos.x)
                    {
                        PipeItem temp = pipeList[i];
                        pipeList[i] = pipeList[j];
                        pipeList[j] = temp;
                    }
                }
            }
            for (int i = 0; i < pipeList.Count; i++)
            {
                _guidePipeList.Add(pipeList[i]);
            }

            DoNextGuide();
        }

        public void DoNextGuide()
        {
            _curGuideIndex++;
            // Past the last pipe the guide ends: ResetFinger hides the finger and sets the index
            // back to -1, so a later BeginGuide starts again from the first pipe.
            if (_curGuideIndex > _guidePipeList.Count - 1)
            {
                ResetFinger();
                return;
            }
            for (int i = 0; i < _guidePipeList.Count; i++)
            {
                if (i == _curGuideIndex)
                {
                    Debug.LogError("to guide finger is  " + _guidePipeList[i].PipeBtn.name);

                    _guidePipeList[i].PipeBtn.interactable = true;
                    // Parenting the finger to the pipe and then resetting its scale and local
                    // position puts it on the pipe's pivot at unit scale.
                    _fingerImage.rectTransform.SetParent(_guidePipeList[i].RectTransform);
                    _fingerImage.rectTransform.localScale = Vector3.one;
                    _fingerImage.rectTransform.localPosition = Vector3.zero;
                }
                else
                {
                    _guidePipeList[i].PipeBtn.interactable = false;
                }
            }
        }

        public void ResetFinger()
        {
            _fingerImage.rectTransform.SetParent(_selfPanel);
            _fingerImage.gameObject.SetActive(false);
            _curGuideIndex = -1;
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
    }
}
