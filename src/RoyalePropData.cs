/// <summary>
/// Row of a prop table with shop fields, read from bundled JSON by GameData.getAllData. Count,
/// CarryCount and DozenCount are plain integers, and IsUse is stored as an integer flag rather than
/// a bool.
/// </summary>
public class RoyalePropData
{
    public int ID { set; get; }
    public string Title { set; get; }
    ///<Summary>
    ///描
    ///</Summary>
    public string Description { set; get; }
    ///<Summary>
    ///prefabs
    ///</Summary>
    public string Prefabs { set; get; }
    ///<Summary>
    ///分类
    ///</Summary>
    public int Category { set; get; }
    ///<Summary>
    ///起
    ///</Summary>
    public int Count { set; get; }
    ///<Summary>
    ///携带上限
    ///</Summary>
    public int CarryCount { set; get; }
    ///<Summary>
    ///每次购买一打数量
    ///</Summary>
    public int DozenCount { set; get; }
    ///<Summary>
    ///图片
    ///</Summary>
    public string Image { set; get; }
    ///<Summary>
    ///是否出现大逃杀商店中
    ///</Summary>
    public int IsUse { set; get; }
}
