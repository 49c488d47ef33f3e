/*
 * Turns a town building into a trigger: when an object tagged Tank enters it, the building's
 * buildIndex decides what happens. Game-mode buildings store the target scene in
 * GlobalManager.loadingSceneName, fade to the Loading scene and set GlobalManager.modeCategory.
 * The other buildings open a panel on the main UI. Some modes are locked behind the player's
 * training state or rank and show a text tip instead.
 */
using UnityEngine;

namespace BelvoTix
{
    public class BuildingControl : MonoBehaviour
    {
        //建筑编号
        public int buildIndex;
        //主UI管理器
        private MainUIController muc;
        // Use this for initialization
        void Start()
        {
            muc = GameObject.Find("UI").GetComponent<MainUIController>();
        }

        // Update is called once per frame
        void Update()
        {

        }

        //盒碰撞检测
        private void OnTriggerEnter(Collider collider)
        {
            //获取玩家等级
            UserData ud = GlobalManager.getUserData();
            // The user data is read on every trigger entry, before the tag is checked.
            int playerUserRank = ud.Rank;

            // Colliders without the Tank tag are ignored.
            if (collider.gameObject.tag == "Tank")
            {
                //根据编号识别按钮
                switch (buildIndex)
                {
                    //训练
                    case 0:
                        GlobalManager.loadingSceneName = "Training";
                        muc.sceneFader.FadeTo("Loading");
                        GlobalManager.modeCategory = ModeCategory.Training;
                        break;
                    //离线
                    case 1:
                        //访问是否训练过
                        if (ud.IsTraining == 1)
                        {
                            // Offline play needs IsTraining equal to 1. It loads the same Melee
                            // scene as case 2, and only modeCategory tells the two apart.
                            GlobalManager.loadingSceneName = "Melee";
                            muc.sceneFader.FadeTo("Loading");
                            GlobalManager.modeCategory = ModeCategory.OffLine;
                        }
                        else
                        {
                            muc.ShowTips(GameData.getText("37"));
                        }
                        break;
                    //乱战 
                    case 2:
                        GlobalManager.loadingSceneName = "Melee";
                        muc.sceneFader.FadeTo("Loading");
                        GlobalManager.modeCategory = ModeCategory.Melee;
                        break;
                    //团队
                    case 3:
                        //只有玩家达到12级可以开人机团队
                        if (playerUserRank >= 12)
                        {
                            // Needs rank 12 or more; for example, rank 11 gets tip text 28
                            // instead.
                            GlobalManager.loadingSceneName = "Team";
                            muc.sceneFader.FadeTo("Loading");
                            GlobalManager.modeCategory = ModeCategory.Team;
                        }
                        else
                        {
                            muc.ShowTips(GameData.getText("28"));
                        }
                        break;
                    //服装
                    case 4:
                        // Cases 4 to 6 open panels on the main UI and leave the scene and mode
                        // unchanged.
                        muc.tankFactoryPanel.GetComponent<UIPanelBase>().Show(true);
                        break;  
                    //设置
                    case 5:
                        muc.mainSetPanel.GetComponent<UIPanelBase>().Show(true);
                        break;
                    //排行榜
                    case 6:
                        muc.ShowRankPanel();
                        break;
                    //守城
                    case 7:
                        //只有玩家达到24级可以开守城
                        if (playerUserRank >= 24)
                        {
                            // Needs rank 24 or more; otherwise tip text 29 is shown.
                            GlobalManager.loadingSceneName = "Defense";
                            muc.sceneFader.FadeTo("Loading");
                            GlobalManager.modeCategory = ModeCategory.Defense;
                        }
                        else
                        {
                            muc.ShowTips(GameData.getText("29"));
                        }
                        break;
                }
            }
        }

        //盒体碰撞
        private void OnCollisionExit(Collision collisionInfo)
        {

        }
    }
}
