/*
 * Holds the title and gold-count texts that other code fills.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏结束面板
/// </summary>
public class GameEndPanel : MonoBehaviour
{
    public Text txtTitle;
    public Text txtGoldCount;
}
