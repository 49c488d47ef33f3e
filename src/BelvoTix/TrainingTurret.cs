/*
 * Handles a training turret's destruction. Dead hides the turret, clears the mission UI, shows a
 * tip and spawns an explosion at its position. After three seconds it advances to the mission
 * chosen by TurretIndex.
 */
using BelvoTix;
using UnityEngine;

namespace BelvoTix
{
    public class TrainingTurret : MonoBehaviourBase
    {
        //0：mession3 1: missiong 4
        public int TurretIndex;

        public GameObject explsinPrefabs;

        private TrainingController tc;
        private TrainingUIController tuc;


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


        public void Dead()
        {
            gameObject.SetActive(false);
            tuc.ClealMissionComplete();

            ShowTips(GameData.getText("42"));

            Instantiate(explsinPrefabs, transform.position, Quaternion.identity);



            // Index 0 leads to GoToMession3 and index 1 to GoToMession4, while any other index
            // schedules nothing. Invoke looks the methods up by these strings, so renaming them
            // means updating the strings too.
            switch (TurretIndex)
            {
                case 0:
                    Invoke("GoToMession3", 3);
                    break;
                case 1:
                    Invoke("GoToMession4", 3);
                    break;
                default: break;
            }
        }

        void GoToMession3()
        {
            tuc.txtTitle.text = GameData.getText("40");
            if (tc.character)
            {
                tc.character.transform.position = tc.points[2].transform.position;
            }

        }

        void GoToMession4()
        {
            tuc.txtTitle.text = GameData.getText("41");
            if (tc.character)
            {
                tc.character.transform.position = tc.points[3].transform.position;
            }
            // IsPKStart is set before the computer opponent is spawned at point 4, so tc.points
            // needs at least five entries.
            tc.IsPKStart = true;
            tc.SpawSingleComputer(tc.points[4].transform.position, 0.5f);
        }
    }
}
