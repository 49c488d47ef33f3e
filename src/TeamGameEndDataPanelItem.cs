/*
 * Holds the Inspector-assigned widgets of one player row, which TeamScoreBoardPanel fills and
 * whose MVP label and highlight image it switches on.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeamGameEndDataPanelItem : MonoBehaviour
{
    public Text txtName;
    public Text txtKill;
    public Text txtDead;
    public Text txtScore;

	public Image currentImage;
	
	public Text labMVP;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
