/// <summary>
/// Rune definition: GlobalManager.ApplyRuneBuff casts Category to RuneCategory and sums RuneValue
/// per category. It adds the sum flat for Attack and Life and as a fraction for the two speed
/// categories.
/// </summary>
public class RuneData
{
    ///<Summary>
    ///ID
    ///</Summary>
    public int ID { set; get; }
    ///<Summary>
    ///名
    ///</Summary>
    public string Title { set; get; }
    ///<Summary>
    ///分类
    ///</Summary>
    public int Category { set; get; }
    ///<Summary>
    ///价格
    ///</Summary>
    public int Price { set; get; }
    ///<Summary>
    ///描述
    ///</Summary>
    public string Description { set; get; }
    ///<Summary>
    ///数值（百分比）
    ///</Summary>
    public double RuneValue { set; get; }
}
