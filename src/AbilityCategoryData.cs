/// <summary>
/// Row of an ability category table that GameData.getAllData fills from bundled JSON; getSingleData
/// finds a row by matching its integer ID.
/// </summary>
public class AbilityCategoryData
{
    public int ID { set; get; }
    ///<Summary>
    ///名
    ///</Summary>
    public string Title { set; get; }
    ///<Summary>
    ///描
    ///</Summary>
    public string Description { set; get; }
    ///<Summary>
    ///图标
    ///</Summary>
    public string PicName { set; get; }
    ///<Summary>
    ///库
    ///</Summary>
    public string Library { set; get; }
    ///<Summary>
    ///触发场景
    ///</Summary>
    public TriggerScene TriggerScene { set; get; }
}
