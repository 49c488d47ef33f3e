/// <summary>
/// Row of a base ability table read through GameData.getAllData, with its numeric Value kept as a
/// double.
/// </summary>
public class BaseAbilityData
{
    ///<Summary>
    ///ID
    ///</Summary>
    public int ID { set; get; }
    ///<Summary>
    ///技能名称
    ///</Summary>
    public string Title { set; get; }
    ///<Summary>
    ///技能数值
    ///</Summary>
    public double Value { set; get; }
    ///<Summary>
    ///技能图标
    ///</Summary>
    public string Image { set; get; }
}
