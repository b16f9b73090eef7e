/*
 * Builds the daily challenge screen. On start it looks up its texts, buttons, background and level
 * container, then wires back (play a sound, reopen the home panel, close) and play (run the
 * click-scale animation, then start the challenge). Each Open rebuilds one level item per
 * ChallengeMgr entry and marks the first CurComChallengeNum entries complete. It credits the
 * completion bonus to the player's coins once and disables play when nothing is left.
 * DrawPanelSkin recolors the panel for the current game type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenvaNix
{
    public class DailyChallengePanel : PuzzledPanel
    {
        private Text _title_text;
        private Text _text_bonous;
        private Text _text_play;
        private Button _button_back;
        private Button _button_play;
        private Image _image_bg;
        private RectTransform _level_parent;

        /// <summary>
        /// Clones made by the last Open. The next Open destroys and clears them first, so items do
        /// not pile up across reopenings.
        /// </summary>
        private List<GameObject> _levelItemObjList = new List<GameObject>();

        public DailyChallengePanel() : base("daily_challenge_panel", false)
        {
        }

        public override void DoStart()
        {
            base.DoStart();
            _title_text = GetComponentInNode<Text>("Text_title");
            _text_bonous = GetComponentInNode<Text>("Text_bonous");
            _text_play = GetComponentInNode<Text>("Text_play");
            _button_back = GetComponentInNode<Button>("Button_back");
            _button_play = GetComponentInNode<Button>("Button_play");
            _image_bg = GetComponentInNode<Image>("Image_bg");
            _level_parent = GetComponentInNode<RectTransform>("Level_parent");

            _button_back.onClick.AddListener(() =>
            {
                WEntry.instance.GetManager<WAudioManager>().Play((int)Constants.Common_DefineKey.SecondaryButtonClick);
                WEntry.instance.GetManager<UIManager>().OpenPanel<HomePanel>(false, null, MyDefine.CurGameType);
                Close();
            });
            _button_play.onClick.AddListener(() =>
            {
                // The challenge starts from the scale animation's completion callback, not
                // directly on the click.
                MyTools.DoClickScale(_button_play.gameObject, () => { MagicSingleton<ChallengeMgr>.Instance.ExcuteChallenge(); });
            });
        }

        public override void Open(bool direct = false, params object[] args)
        {
            base.Open(direct, args);
            ChallengeMgr challengeMgr = MagicSingleton<ChallengeMgr>.Instance;
            List<string> challengeList = challengeMgr.GetDailyChallengeData();
            int comNum = Singleton<PlayerInfoData>.Instance.CurComChallengeNum;

            foreach (GameObject go in _levelItemObjList)
            {
                Object.Destroy(go);
            }
            _levelItemObjList.Clear();

            // Child 0 of the container is the template. Instantiate with a parent appends each
            // clone as a later child, so child 0 stays the template across reopenings.
            GameObject templet = _level_parent.GetChild(0).gameObject;
            for (int i = 0; i < challengeList.Count; i++)
            {
                GameObject go = Object.Instantiate(templet, _level_parent);
                go.SetActive(true);
                Image iconImage = go.transform.Find("Image_icon").GetComponent<Image>();
                Text indexText = go.transform.Find("Text_index").GetComponent<Text>();
                GameObject complete = go.transform.Find("complete").gameObject;
                // Each entry is read as sprite~difficulty. For example, "star~5" with 4 colors
                // gives sprite "star" and color index (5 - 1) % 4 = 0, so difficulties beyond the
                // color table wrap around. An entry without '~' or with a non-numeric second part
                // throws here.
                int diff = int.Parse(challengeList[i].Split('~')[1]);
                iconImage.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, challengeList[i].Split('~')[0]);
                iconImage.color = MyDefine.Type_Color_Dic[(diff - 1) % MyDefine.Type_Color_Dic.Count].LevelBGColor;
                indexText.text = (i + 1).ToString();
                DailyLevelItem item = new DailyLevelItem(iconImage, complete.transform.Find("Image_complete").GetComponent<Image>(), indexText, complete);
                // Progress is linear: with comNum 2, items for i = 0 and 1 show complete and the
                // rest do not.
                item.SetCompleteState(i < comNum);
                _levelItemObjList.Add(go);
            }

            // The HasGetDailyChallengeBonous flag limits the coin award to one time. Later Opens
            // still show the bonus amount but add nothing.
            if (challengeMgr.IsCompleteAll && !Singleton<PlayerInfoData>.Instance.HasGetDailyChallengeBonous)
            {
                Singleton<PlayerInfoData>.Instance.coin += challengeMgr.Bonous;
                Singleton<PlayerInfoData>.Instance.HasGetDailyChallengeBonous = true;
            }
            _text_bonous.text = "+" + challengeMgr.Bonous;
            // Until every challenge is complete, the label uses language text fetched by id.
            _text_play.text = challengeMgr.IsCompleteAll ? "COMPLETE" : WTools.GetLanguageText(106001);
            // Play stays clickable while at least one challenge is unfinished; comNum equal to the
            // count disables it.
            _button_play.interactable = comNum < challengeList.Count;
        }

        public override void UpdateLanguage(SystemLanguage currentLanguage)
        {
            base.UpdateLanguage(currentLanguage);
            // The title is set to fixed text whatever language is passed in.
            _title_text.text = "DAILY";
        }

        public override void DrawPanelSkin()
        {
            base.DrawPanelSkin();
            // The sprite name is built from the game type name plus "_btn_back", so each game type
            // needs its own back sprite in the widgets atlas.
            _button_back.image.sprite = WEntry.instance.GetLogic<GameAtlasPool>().GetSprite(EAtlasType.widgets, MyTools.GetGameTypeName(MyDefine.CurGameType) + "_btn_back");
            _image_bg.color = MyTools.GetMainColorByGameType();
            _title_text.color = MyTools.GetTextColorByGameType();
        }
    }
}
