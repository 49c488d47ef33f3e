/// <summary>
/// Experience is the amount needed to leave Level, as AddLevelExperience reads it.
/// </summary>
public class GradeData
{
    public int ID { set; get; }
    ///<Summary>
    ///等级
    ///</Summary>
    public int Level { set; get; }
    ///<Summary>
    ///经验
    ///</Summary>
    public int Experience { set; get; }
}
