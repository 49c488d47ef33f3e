/// <summary>
/// Ladder row; AddStar and GetRankTitle expect the rows sorted by ascending Rank.
/// </summary>
public class LadderLevelData
{
    public int ID { set; get; }
    ///<Summary>
    ///杆位名称
    ///</Summary>
    public string Title { set; get; }
    ///<Summary>
    ///杆位
    ///</Summary>
    public int Rank { set; get; }
}
