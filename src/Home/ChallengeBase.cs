/*
 * Describes one daily challenge entry. The constructor stores the row id, game type and mode,
 * looks up the level row in the sheet for that type and mode, and derives the difficulty and a
 * display name. BeginChallenge hands the stored row to MyTools.EnterLevel.
 */
using UnityEngine;
using FenvaNix;
public abstract class ChallengeBase
{
    private BaseLevelData _levelData;
    private int _eDiff;
    public string ChallengeName = string.Empty;


    public ChallengeBase(int rowDataID, EGameType eGameType, EGameMode eGameMode)
    {
        RowDataID = rowDataID;
        EGameType = eGameType;
        EGameMode = eGameMode;
        // The order matters: GetLevelData reads EGameType, EGameMode and RowDataID, so they are
        // set first. If no sheet matches, GetLevelData returns null and reading difficulty throws
        // NullReferenceException. The name joins the type and mode names with "_".
        _levelData = GetLevelData();
        EDiff = _levelData.difficulty;
        ChallengeName = MyTools.GetGameTypeName(eGameType) + "_" + MyTools.GetGameModeName(eGameMode);
    }

    #region property
    public EGameType EGameType { get; set; }
    public EGameMode EGameMode { get; set; }
    public int RowDataID { get; set; }
    public int EDiff { get => _eDiff; set => _eDiff = value; }
    #endregion
    #region public

    public virtual void BeginChallenge()
    {
        MyTools.EnterLevel(_levelData, EGameType, EGameMode);

    }
    #endregion
    #region private func

    private BaseLevelData GetLevelData()
    {
        // Supported pairs are Line with Normal or Hex, Pipe with Normal, and Tangram with Normal.
        // A RowDataID missing from the chosen sheet throws KeyNotFoundException. Any other pair
        // logs an error and returns null.
        switch (EGameType)
        {
            case EGameType.Line:
                switch (EGameMode)
                {
                    case EGameMode.Normal:
                        return WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Line_levelSheetData>(string.Empty).key2RowDataDict[RowDataID];

                    case EGameMode.Hex:
                        return WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Line_level_hexesSheetData>(string.Empty).key2RowDataDict[RowDataID];

                }
                break;

            case EGameType.Pipe:
                switch (EGameMode)
                {
                    case EGameMode.Normal:
                        return WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<Pipe_levelSheetData>(string.Empty).key2RowDataDict[RowDataID];
                }
                break;

            case EGameType.Tangram:
                switch (EGameMode)
                {
                    case EGameMode.Normal:
                        return WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<ColorfillSheetData>(string.Empty).key2RowDataDict[RowDataID];
                }
                break;
        }
        Debug.LogError("unknown level data " + EGameType + " " + EGameMode);
        return null;
    }
    #endregion
}
