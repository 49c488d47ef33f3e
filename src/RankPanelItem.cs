using UnityEngine;
using UnityEngine.UI;

public class RankPanelItem : MonoBehaviour {


	public Text txtRank;
	public Text txtName;
	public Text txtLevel;
	public Image headImage;
	public Image bgImage;

	// Use this for initialization
	void Start () {
	
	}
		
	// Update is called once per frame
	void Update () {
	
	}

	public void setRank(int rank){
		if (rank == 1) {
			Debug.Log("set rank = 1");
			bgImage.gameObject.SetActive(true);
		}
	}
}
