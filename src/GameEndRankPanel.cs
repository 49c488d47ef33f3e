using UnityEngine;

/// <summary>
/// 游戏结束排名面板
/// </summary>
public class GameEndRankPanel : MonoBehaviour
{
    public void ShowRank()
    {
    }
}
