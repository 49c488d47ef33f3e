/// <summary>
/// Prop row with text fields and a Prefabs resource name.
/// </summary>
public class PropData
{
    public int ID { set; get; }
    public string Title { set; get; }
    public string Description { set; get; }
    ///<Summary>
    ///prefabs
    ///</Summary>
    public string Prefabs { set; get; }
}
