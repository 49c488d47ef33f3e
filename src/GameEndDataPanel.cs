/*
 * Shows the end-of-game board: ShowList fills the rows, then each row's txtSort gets its item's
 * Sort, matching row i to item i by child order.
 */
using System.Collections.Generic;
using BelvoTix;
using UnityEngine.UI;

/// <summary>
/// 混战游戏结束数据面板
/// </summary>
public class GameEndDataPanel : MonoBehaviourBase
{
    public TeamScoreBoardPanel scoreBoard;

    public void ShowSettle(List<TopItem> topItems)
    {
        scoreBoard.ShowList(topItems);
        for (int i = 0; i < topItems.Count; i++)
        {
            scoreBoard.content.transform.GetChild(i).Find("txtSort").GetComponent<Text>().text = topItems[i].Sort.ToString();
        }
    }
}
