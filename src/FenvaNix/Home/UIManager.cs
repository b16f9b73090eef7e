/*
 * Registers the panel logics this UI manager can open: a shared set of home, settings, unlock and
 * challenge panels, plus gaming and guide panels picked by MyDefine.CurGameType. PreLoadAllPanel
 * then preloads each registered logic that is a WPanel.
 */
namespace FenvaNix {
    public class UIManager : WUIManager
    {
        public override void Initialize()
        {
            base.Initialize();

            AddLogic<FloatMsgPanel>();
            AddLogic<HomePanel>();
            AddLogic<MedalPanel>();
            AddLogic<SettingPanel>();
            AddLogic<DifficultyPanel>();
            AddLogic<OptionPanel>();
            AddLogic<BalancePanel>();
            AddLogic<RatePanel>();
            AddLogic<RateThanksPanel>();
            AddLogic<LevelPanel>();
            AddLogic<LanguagePanel>();
            AddLogic<NewModeTipPanel>();
            AddLogic<DailyUnlockTipPanel>();
            AddLogic<LevelUnlockCoinPanel>();
            AddLogic<LevelUnlockLevelPanel>();
            AddLogic<EnableUnlockTipPanel>();
            AddLogic<DailyChallengePanel>();


            // Only the current game type's panels are added. A value other than Line, Pipe or
            // Tangram adds none of these.
            switch (MyDefine.CurGameType)
            {
                case EGameType.Line:
                    AddLogic<LineGamingPanel>();
                    AddLogic<LineGuidePanel>();
                    break;
                case EGameType.Pipe:
                    AddLogic<PipeGamingPanel>();
                    AddLogic<PipeGuidePanel>();
                    break;
                case EGameType.Tangram:
                    AddLogic<TangramMainPanel>();
                    AddLogic<TangramGamingPanel>();
                    AddLogic<TangramGuidePanel>();
                    break;
            }
        
        }

        public void PreLoadAllPanel()
        {
            foreach (WLogic wLogic in _logicDict.Values)
            {
                // Logics that are not WPanel become null through the as-cast and are skipped.
                WPanel wPanel = wLogic as WPanel;
                if (wPanel != null)
                {
                    wPanel.PreLoad();
                }
            }
        }
    }
}
