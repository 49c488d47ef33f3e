/*
 * Holds UI references for one ranking row: position, name, score and icons.
 */
using UnityEngine; 
using UnityEngine.UI;

public class BattleTopItem : MonoBehaviour
{
	public Text txtSort;
	public Text txtName;
	public Text txtScore;
	public Image icon;
    public Image oneIcon;

}
