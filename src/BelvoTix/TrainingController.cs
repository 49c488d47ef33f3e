/*
 * Runs the offline training match. It spawns the player's tank locally from Resources at the first
 * point. Once IsPKStart is set, it checks every three seconds whether the tank or every
 * "Enemy"-tagged object is gone. It then shows a loss or win tip, and a win is saved as completed
 * training. After three seconds it fades to Main.
 */
using LitJson;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelvoTix
{
    public class TrainingController : ControllerBase
    {
        public bool IsPKStart;
        public TrainingUIController tuc;
        /// <summary>
        /// Must hold at least one object, because Start moves the player to points[0].
        /// </summary>
        public List<GameObject> points = new List<GameObject>();
        void Start()
        {
            flags = Resources.LoadAll<Sprite>("Graphics/Flags");
            //玩家方
            this.SpawPlayer(1f);

            this.character.transform.position = points[0].transform.position;

            this.InvokeRepeating("TankCheck", 0, 3f);
            tuc = GameObject.Find("UI").GetComponent<TrainingUIController>();
        }
        /// <summary>
        /// Loads the hero's tank prefab by path from Resources and instantiates it at the origin
        /// with no network call. Rune buffs are applied to its data first.
        /// </summary>
        public override Tank SpawPlayer(float rate)
        {
            UserData userData = GlobalManager.getUserData();
            UserHeroData currentHero = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            TankData tankData = GlobalManager.ApplyRuneBuff(GameData.getSingleData<TankData>(currentHero.ID));

            Vector3 birthPos = new Vector3();

            GameObject go = Resources.Load<GameObject>(tankData.Prefabs);
            GameObject clone = Object.Instantiate(go, birthPos, Quaternion.identity);
            character = clone;

            Tank tank = clone.GetComponent<Tank>();
            tank.setData(tankData, rate);

            //设置相机远近
            Camera.main.GetComponent<Camera>().orthographicSize = (float)tankData.ViewSize;

            //设置相机跟随
            InitCameraFollow(clone.transform);

            return tank;
        }



        void Update()
        {
        }

        void TankCheck()
        {
            if (IsPKStart)
            {
                // A destroyed tank compares equal to null in Unity, which makes it the losing
                // case.
                if (character == null)
                {
                    tuc.txtTitle.text = string.Empty;

                    this.tuc.ShowTips(GameData.getText("11"));
                    // Clearing IsPKStart stops further checks, so GoToMenu is scheduled only once.
                    this.IsPKStart = false;
                    this.Invoke("GoToMenu", 3f);
                }
                GameObject enemy = GameObject.FindGameObjectWithTag("Enemy");
                if (character != null && enemy == null)
                {
                    tuc.txtTitle.text = string.Empty;

                    this.tuc.ShowTips(GameData.getText("42"));
                    this.IsPKStart = false;
                    this.Invoke("GoToMenu", 3f);
                    UserData userData = GlobalManager.getUserData();
                    // A win stores IsTraining as 1 and saves the user data.
                    userData.IsTraining = 1;
                    GlobalManager.saveUserData(userData);
                }
            }
        }

        private void GoToMenu()
        {
            tuc.sceneFader.FadeTo("Main");
            GlobalManager.AddAdShowCount();
        }
    }
}
