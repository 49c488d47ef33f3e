/*
 * Completes the first training mission when a Tank-tagged collider enters this trigger. It shows a
 * tip and clears the mission UI. Three seconds later it retitles the mission, shows mission hand 1
 * and moves the player to point 1.
 */
using BelvoTix;
using UnityEngine;

namespace BelvoTix
{
    public class TrainingTarget : MonoBehaviourBase
    {
        private TrainingController tc;
        private TrainingUIController tuc;
        private bool IsTrigger;
        // Use this for initialization
        void Start()
        {
            tc = GameObject.Find("Controller").GetComponent<TrainingController>();
            tuc = GameObject.Find("UI").GetComponent<TrainingUIController>();
        }

        // Update is called once per frame
        void Update()
        {

        }


        void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject.tag == "Tank")
            {
                // IsTrigger is never reset, so later entries do nothing.
                if (!IsTrigger)
                {
                    ShowTips(GameData.getText("42"));
                    tuc.ClealMissionComplete();

                    // Invoke finds the method by this string, so renaming GoToNextMission must
                    // update it.
                    Invoke("GoToNextMission", 3);
                    IsTrigger = true;
                }
            }
        }

        void GoToNextMission()
        {
            tuc.txtTitle.text = GameData.getText("39");
			tuc.ShowMissionHand (1);
            if (tc.character)
            {
                tc.character.transform.position = tc.points[1].transform.position;
            }
        }
    }
}
