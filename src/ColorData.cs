/// <summary>
/// Priced color row read from bundled JSON by GameData.getAllData.
/// </summary>
public class ColorData
{
    public int ID { set; get; }
    public string Color { set; get; }
    ///<Summary>
    ///价格
    ///</Summary>
    public int Price { set; get; }
}
