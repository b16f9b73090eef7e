/// <summary>
/// Declares the plain enums the game code shares. All but EGameMode and PipeType number their
/// members implicitly from 0 in declared order, so inserting or reordering a member shifts the
/// numeric value of every member after it.
/// </summary>
public enum CellType
{
    /// <summary>
    /// Skin_None is 0 and so is default(CellType); Skin_One to Skin_Fifteen follow as 1 to 15.
    /// </summary>
    Skin_None,
    Skin_One,
    Skin_Two,
    Skin_Three,
    Skin_Four,
    Skin_Five,
    Skin_Six,
    Skin_Seven,
    Skin_Eight,
    Skin_Nine,
    Skin_Ten,
    Skin_Eleven,
    Skin_Twelve,
    Skin_Thirteen,
    Skin_Fourteen,
    Skin_Fifteen,
}

public enum EAudioPlayState
{
    Loading,
    Ready,
    Playing,
    Pausing,
    Stoping,
    InsideSleeping,
    Sleeping,
}

public enum EConfigKey
{
    NONE,
    CDN,
    UPDATE_MODE,
    WWW_SYNC_NUM,
    SHOW_LOG,
    SHOW_GUI,
    TIME_SCALE,
    CLEAN_CACHE,
    CLEAN_ALL,
    FORCE_LANGUAGE,
}

public enum EEntityPartsType
{
    Body,
}

public enum EGameMode
{
    /// <summary>
    /// No member is 0 here, so default(EGameMode) is 0, a value that names neither mode.
    /// </summary>
    Normal = 1,
    Hex = 2,
}

public enum EGameType
{
    Line,
    Pipe,
    Tangram,
}

public enum EStateLevel
{
    Trunk,
    Branch,
}

public enum EStatePhase
{
    Empty,
    Doing,
    Break,
    Complete,
}

public enum IconType
{
    none,
    homeIcon,
    overIcon,
}

public enum MyPlayerPrefsKey
{
    level,
    exp,
    exp_progress,
    coin,
    game_level_info,
    ADjustDayPlayTime,
    ADjustLastLoginTime,
    ADjustContiniousDay,
    ADjustIsAdaptADjust,
    AdjustEventRecord,
}

public enum PipeColorType
{
    White,
    Red,
    Yellow,
    Blue,
    Orange,
    Purple,
    Green,
}

public enum PipeType
{
    /// <summary>
    /// Values are explicit and not in declared order: EndPipe 101, NormalPipe 102, BeginPipe 105,
    /// so sorting by value gives End, Normal, Begin.
    /// </summary>
    BeginPipe = 105,
    EndPipe = 101,
    NormalPipe = 102,
}

public enum RenderingMode
{
    Opaque,
    Cutout,
    Fade,
    Transparent,
}

public enum WPlayerPrefsKey
{
    StartUpTimes,
    Global_volume,
    Music_volume,
    Effect_volume,
    Pre_version_info_version_code,
    Pre_manifest_version_code,
    Valid_full_manifest_version_code,
    Pre_language,
}
