/*
 * Team-match HUD. Once a second it refreshes the team scores, the resource-point ownership counts
 * and, when online, the ping. Every frame it passes joystick input to the local tank. It also
 * opens the success, reset, settings and end-of-match panels that TeamController asks for. On
 * pause it leaves the network room, and on resume it fades back to the Main scene.
 */
using System.Collections;
using LitJson;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class TeamUIController : MonoBehaviourBase
    {
        public SceneFader sceneFader;
        public GameObject teamSuccessPanel;
        public GameObject resetPanel;
        public GameObject setPanel;
        public GameObject gameEndPanel;
        public GameObject gameEndRankPanel;
        public GameObject gameEndDataPanel;

        public GameObject occupationProcessBar;//占领过程条

        public Text txtTeamScoreRed;//队伍分数
        public Text txtTeamScoreBlue;
        public Text txtRedPointCount;//资源点总数量
        public Text txtBluePointCount;

        public Text txtPing;//网络延迟

        /// <summary>
        /// Resolved in Start from the object named "Controller". Update reads its character field,
        /// which is empty until a tank has been spawned.
        /// </summary>
        private ControllerBase cb;

        public AudioClip bgmClip;
        public GameObject gameEndUICanvas;
        /// <summary>
        /// Remembers the last pause state so that a resume only returns to Main when a pause came
        /// before it.
        /// </summary>
        private bool isPaused = false;
        
        void Start()
        {
            InvokeRepeating("renderTeamScore", 0, 1f);

            txtPing.text = string.Empty;
            // Ping is only polled online. Offline, the ping text stays empty.
            if (RangerNetwork.OffLine == false)
            {
                InvokeRepeating("getPing", 0, 1f);
            }

            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();

            this.Invoke("ShowGuide", 1.5f);

            playBackGroundMusic(bgmClip);

            //关闭NetManager,当从单机直接切换到联网时会用到这个对象，联网成功后会重新生成一个NetManager，单机时不需要它了
            if (RangerNetwork.OffLine)
            {
                // Only offline, the object tagged NetManager is destroyed when one is found.
                GameObject goNetManager = GameObject.FindGameObjectWithTag("NetManager");
                if (goNetManager != null)
                {
                    Destroy(goNetManager);
                }
            }
        }

        public void ShowGuide()
        {

            this.ShowTips(GameData.getText("46"));
        }



        void getPing()
        {
            txtPing.text = string.Format("Ping:{0}", RangerNetwork.GetPing());
        }

        /// <summary>
        /// Only in Team mode with a room. Scores come from the room properties and are skipped
        /// until both keys exist. Resource points are counted by the camp of their ResourcePoint
        /// component, so neutral points count toward neither team.
        /// </summary>
        void renderTeamScore()
        {
            if (GlobalManager.modeCategory == ModeCategory.Team && RangerNetwork.room != null)
            {
                System.Collections.Hashtable ht = RangerNetwork.room.CustomProperties;
                object rv = ht[TeamController.RED_TEAM_SCORE_PROP];
                object bv = ht[TeamController.BLUE_TEAM_SCORE_PROP];
                if (rv != null && bv != null)
                {
                    this.txtTeamScoreRed.text = ht[TeamController.RED_TEAM_SCORE_PROP].ToString();
                    this.txtTeamScoreBlue.text = ht[TeamController.BLUE_TEAM_SCORE_PROP].ToString();
                }


                GameObject[] rps = GameObject.FindGameObjectsWithTag("ResourcePoint");
                int redCount = 0;
                int blueCount = 0;
                foreach (var rp in rps)
                {
                    ResourcePoint rpSc = rp.GetComponent<ResourcePoint>();
                    if (rpSc != null)
                    {
                        if (rpSc.camp == Camp.Red)
                        {
                            redCount++;
                        }
                        else if (rpSc.camp == Camp.Blue)
                        {
                            blueCount++;
                        }
                    }
                }
                this.txtRedPointCount.text = redCount.ToString();
                this.txtBluePointCount.text = blueCount.ToString();
            }
        }

        public void ShowTeamSuccessPanel()
        {
            // The reset panel is hidden before the success panel is shown, and then the success
            // panel computes its own result.
            resetPanel.gameObject.SetActive(false);
            teamSuccessPanel.gameObject.GetComponent<UIPanelBase>().Show(true);

            //计算结果
            TeamSuccessPanel gep = this.teamSuccessPanel.GetComponent<TeamSuccessPanel>();
            gep.CalculateResult();
        }

        public void ShowResetPanel()
        {
            resetPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        void Update()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    setPanel.GetComponent<UIPanelBase>().Show(true);
                }
            }

            if (cb.character)
            {
                Vector3 moveVector = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
                Tank pc = cb.character.GetComponent<Tank>();
                // The 0.001 squared threshold is a dead zone of about 0.03 of stick travel. Beyond
                // it, the movement indicator stretches along x by half the squared magnitude, so
                // full diagonal input (1,1) gives a scale of 2.
                if (moveVector.sqrMagnitude > 0.001f)
                {
                    pc.SenstiveMove(moveVector);
                    pc.movementImage.gameObject.SetActive(true);
                    pc.movementImage.transform.localScale = new Vector2(1 + moveVector.sqrMagnitude / 2, 1);
                }
                else
                {
                    pc.movementImage.gameObject.SetActive(false);
                    if (pc != null && pc.audioSource != null)
                    {
                        pc.audioSource.Stop();
                    }
                }
            }
        }



        public void CancelButtonClick()
        {
            // The network score is cleared before fading back to Main.
            RangerNet.RangerNetwork.player.SetScore(0);
            sceneFader.FadeTo("Main");
        }

        public void ShowSetPanel()
        {
            setPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }


        public void ShowGameEndPanel()
        {
            // The HUD object is switched off and the separate end-game canvas switched on before
            // the end panel appears.
            this.gameObject.SetActive(false);
            this.gameEndUICanvas.SetActive(true);

            this.gameEndPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowGameEndRankPanel()
        {
            this.gameEndRankPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowGameEndDataPanel()
        {
            this.gameEndDataPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // A pause leaves any open room. Only a resume that follows a recorded pause fades to
            // Main, so a resume with no prior pause does nothing.
            bool wasPaused = isPaused;
            this.isPaused = pauseStatus;
            if (isPaused){
                if (RangerNetwork.room != null)
                {
                    RangerNetwork.LeaveRoom();
                }
               
            }else if (wasPaused){
                sceneFader.FadeTo("Main");
            }
        }
    }
}
