/// <summary>
/// Row of an achievement table that GameData.getAllData reads from the language folder; UserData
/// records achievements only as integer IDs in CompletedAchievements and RewardedAchievements, not
/// as copies of these rows.
/// </summary>
public class AchievementData
{
    ///<Summary>
    ///ID
    ///</Summary>
    public int ID { set; get; }
    ///<Summary>
    ///名称
    ///</Summary>
    public string Title { set; get; }
    ///<Summary>
    ///描述
    ///</Summary>
    public string Description { set; get; }
    ///<Summary>
    ///成就分类
    ///</Summary>
    public int Category { set; get; }
    ///<Summary>
    ///奖励金币
    ///</Summary>
    public int RewardGoldCoins { set; get; }
    ///<Summary>
    ///完成条件
    ///</Summary>
    public int Condition { set; get; }
}
