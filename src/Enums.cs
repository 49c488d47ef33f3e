// The game's own enums. Values are fixed only where data, saves or defaults depend on them.

public enum ModeCategory
{
    None,
    OffLine,
    Training,
    Melee,
    Team,
    Custom,
    Defense,
    Royale
}

/// <summary>
/// UserData.Language; ToString() names the data folder
/// </summary>
public enum Language
{
    ChineseSimplified = 1,
    English = 2,
    Japanese = 3,
    Korean = 4,
    ChineseTraditional = 5
}

public enum GameState
{
    None = 0,
    Starting,
    Success,
    Failure,
    GameOver,
    End
}

/// <summary>
/// None is the state until DelayStart sets Start
/// </summary>
public enum DefenseState
{
    None = 0,
    Start,
    StartWait,
    OutMonster,
    OutingMonster,
    EndMonster,
    EndWait,
    End
}

public enum RoyaleState
{
    None = 0,
    Start,
    Aircraft,
    Battle,
    TipRefresh,
    Refresh,
    End,
    GameOver
}

public enum KillCategory
{
    None,
    FirstBlood,
    ShutDown,
    DoubleKill,
    TripleKill,
    Unstoppable
}

/// <summary>
/// RuneData.Category; rune IDs 1-4 are one rune of each
/// </summary>
public enum RuneCategory
{
    Attack = 1,
    AttackSpeed = 2,
    Life = 3,
    MoveSpeed = 4
}

/// <summary>
/// AbilityCategoryData.TriggerScene
/// </summary>
public enum TriggerScene
{
    None = 0,
    Travel = 1
}

public enum ExecuteCategory
{
    一次,
    周期
}

/// <summary>
/// AchievementData.Category; category 1 is shown as a percentage
/// </summary>
public enum AchievementCategory
{
    Rank = 1,
    TotalPlay = 2,
    TotalSuccess = 3,
    TotalFailure = 4,
    TotalKill = 5,
    TotalMVP = 6
}

public enum ShowADCategory
{
    GetGold,
    GetStar
}

public enum PlayerGameResult
{
    None,
    Vitory,
    Defeat,
    Fair
}

public enum FX
{
    Heal,
    HitIce,
    Shield,
    ItemPick,
    FireSuppression,
    SonicStrike,
    Violent,
    Position
}

public enum BeaconMoveType
{
    Normal,
    Rllipse
}

public enum BoolenEnum
{
    FALSE = 0,
    TRUE = 1
}

public enum WXScene
{
    WXSceneSession = 0,
    WXSceneTimeline = 1
}

public enum InterpType
{
    Default,
    OutQuart
}
