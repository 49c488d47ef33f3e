using System.Collections.Generic;
using BelvoTix;

/// <summary>
/// 混战游戏结束数据面板
/// </summary>
public class GameEndDataPanel : MonoBehaviourBase
{
    public void ShowSettle(List<TopItem> topItems)
    {
    }
}
