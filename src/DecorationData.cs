/// <summary>
/// Priced decoration row read by GameData.getAllData; Image and Prefabs hold resource names as
/// strings, and Category is a plain integer.
/// </summary>
public class DecorationData
{
    public int ID { set; get; }
    ///<Summary>
    ///图
    ///</Summary>
    public string Image { set; get; }
    ///<Summary>
    ///模
    ///</Summary>
    public string Prefabs { set; get; }
    ///<Summary>
    ///价格
    ///</Summary>
    public int Price { set; get; }
    ///<Summary>
    ///装饰分类
    ///</Summary>
    public int Category { set; get; }
}
