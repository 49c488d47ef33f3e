/*
 * Shows the user's ladder level (the last table entry whose Rank is at most the user's) and a star
 * sprite named by the difference: rank 7, with levels at 0, 5 and 10, gives star-2.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏结束排名面板
/// </summary>
public class GameEndRankPanel : MonoBehaviour
{
    public Text labRank;
    public Image iconRank;
    public Image iconRankStar;

    public void ShowRank()
    {
        int rank = GlobalManager.getUserData().Rank;
        LadderLevelData nowRank = GameData.getAllData<LadderLevelData>().Last(a => a.Rank <= rank);
        labRank.text = nowRank.Title;
        iconRank.sprite = Resources.Load<Sprite>("Graphics/UI/Sliced Images/rank_0" + nowRank.ID);
        iconRankStar.sprite = Resources.Load<Sprite>("Graphics/UI/Sliced Images/star-" + (rank - nowRank.Rank));
    }
}
