using System.Collections.Generic;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 技能面板
    /// </summary>
    public class AbilityPanel : MonoBehaviour
    {
        public void LoadButtons(List<int> abilityCategoryIDs)
        {
        }

        public void ShowLevelUpButtons()
        {
        }
    }
}
