/*
 * Level-complete panel for the Pipe game. DoStart looks up its buttons and labels, and the Next
 * button asks the PipeGamingScene, found when the panel is constructed, to move to the next level
 * with animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace FenvaNix
{
    public class PipeSuccessPanel : WPanel
    {

        private PipeGamingScene _curScene = null;

        Button _buttonHome;
        Button _buttonShare;
        Button _buttonNext;
        Button _buttonHide;
        Text _buttonHomeText;
        Text _buttonShareText;
        Text _buttonNextText;
        Text _buttonHideText;
        Text _titleText;

        List<PipeItem> _guidePipeList = new List<PipeItem>();
        public PipeSuccessPanel() : base("pipe_success_panel", int.MinValue)
        {
            // The scene is looked up in the constructor rather than in DoStart. The Next listener
            // therefore uses whatever SceneManager returned at construction time.
            _curScene = WEntry.instance.GetManager<SceneManager>().GetLogic<PipeGamingScene>();
        }

        public override void DoStart()
        {
            base.DoStart();
            _buttonHome = GetComponentInNode<Button>("ButtonHome");
            _buttonShare = GetComponentInNode<Button>("ButtonShare");
            _buttonNext = GetComponentInNode<Button>("ButtonNext");
            _buttonHide= GetComponentInNode<Button>("ButtonHide");
            _buttonHomeText = GetComponentInNode<Text>("ButtonHomeText");
            _buttonShareText = GetComponentInNode<Text>("ButtonShareText");
            _buttonNextText = GetComponentInNode<Text>("ButtonNextText");
            _buttonHideText= GetComponentInNode<Text>("ButtonHideText");
            _titleText= GetComponentInNode<Text>("TitleText");

            _buttonNext.onClick.AddListener(() =>
            {
                _curScene.SelectNextLevelWithAnimation();
            });
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

        }
        public override void Close(bool direct = false)
        {
          
            base.Close(direct);
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);

            // The title is a fixed English string rather than a language-table lookup, so it is
            // the same for every currentLanguage.
            _titleText.text = "Supreme!";
        }
    }
}
