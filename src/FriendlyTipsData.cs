/// <summary>
/// Row of a tips table: an integer ID and a display text.
/// </summary>
public class FriendlyTipsData
{
    ///<Summary>
    ///ID
    ///</Summary>
    public int ID { set; get; }
    ///<Summary>
    ///描述
    ///</Summary>
    public string Description { set; get; }
}
