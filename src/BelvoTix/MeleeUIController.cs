/*
 * Drives the melee match HUD. TopItem is the per-combatant record that
 * ControllerBase.GetAllPlayerAndAiList returns and that the leaderboard, beacon and result code
 * sort by Score. MeleeUIController finds the scene's ControllerBase on Start and then polls it on
 * timers: ping every second when online, the remaining time every second, the leaderboard every
 * 1.5 s and the beacon target every 3 s. Each frame it turns joystick axes into tank movement and
 * opens settings on the Android back key. Pausing the app leaves the room, and resuming returns to
 * the Main scene.
 */
using UnityEngine;
using CnControls;
using DG.Tweening;
using LitJson;
using System.Linq;
using System.Collections.Generic;
using SimpleLib;
using RangerNet;
using UnityEngine.UI;

namespace BelvoTix
{
    /// <summary>
    /// Sort holds the rank written by the ranking step, IsMine marks the local player's row, and
    /// PlayerObject is the scene object the beacon can point at.
    /// </summary>
    public class TopItem
    {
        public int ID { get; set; }
        public int Sort { get; set; }
        public string Name { get; set; }
        public int KillCount { get; set; }
        public int DeadCount { get; set; }
        public int Score { get; set; }
        public bool IsMine { get; set; }
        public Camp Camp { get; set; }
        public bool IsMVP { get; set; }
        public GameObject PlayerObject { get; set; }
    }
    /// <summary>
    /// 混战模式UI控制器
    /// </summary>
    public class MeleeUIController : MonoBehaviourBase
    {
        /// <summary>
        /// 场景加载控制器
        /// </summary>
        public SceneFader sceneFader;
        /// <summary>
        /// Looked up in Start; every timed method and playerControl dereference it, so they depend
        /// on Start having found an object named "Controller".
        /// </summary>
        private ControllerBase cb;
        /// <summary>
        /// 失败面板
        /// </summary>
        public GameObject failurePanel;
        /// <summary>
        /// 成功面板
        /// </summary>
        public GameObject suceessPanel;
        /// <summary>
        /// 设置面板
        /// </summary>
        public GameObject setPanel;
        /// <summary>
        /// 复活面板
        /// </summary>
        public GameObject resetPanel;
        /// <summary>
        /// 游戏结束面板
        /// </summary>
        public GameObject gameEndPanel;
        /// <summary>
        /// 游戏结束排名面板
        /// </summary>
        public GameObject gameEndRankPanel;
        /// <summary>
        /// 游戏结束数据面板
        /// </summary>
        public GameObject gameEndDataPanel;
        /// <summary>
        /// 延迟显示
        /// </summary>
        public Text txtPing;
        /// <summary>
        /// 背景音乐
        /// </summary>
        public AudioClip bgmClip;
        /// <summary>
        /// 战场剩余最后一个人
        /// </summary>
        public Text txtLastPerson;
        /// <summary>
        /// 战况剩余时间
        /// </summary>
        public Text txtLastTime;
        /// <summary>
        /// 排行榜面板
        /// </summary>
        public GameObject topPanel;
        /// <summary>
        /// 排行榜行预制体
        /// </summary>
        public GameObject battleTopItemPerfabs;
        /// <summary>
        /// 游戏结束UI画布
        /// </summary>
        public GameObject gameEndUICanvas;
        /// <summary>
        /// 击杀次数文本
        /// </summary>
        public Text killCountText;
        /// <summary>
        /// 死亡次数文本
        /// </summary>
        public Text deadCountText;
        /// <summary>
        /// 跟踪目标
        /// </summary>
        public GameObject carrowLock;

        /// <summary>
        /// Remembers the previous pause state so a resume acts only after a real pause.
        /// </summary>
        private bool isPaused = false;

        private void Start()
        {
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
            txtPing.text = string.Empty;
            // Offline the ping label stays empty, because polling is never started.
            if (!RangerNetwork.OffLine)
            {
                InvokeRepeating("getPing", 0.0f, 1.0f);
            }
            playBackGroundMusic(bgmClip);
            InvokeRepeating("ShowLastTime", 0.0f, 1.0f);
            // The leaderboard rebuild and beacon update start after 1 s and 5 s, giving the
            // controller time to spawn combatants.
            InvokeRepeating("renderTop", 1.0f,1.5f);
            InvokeRepeating("CarrowLock", 5.0f, 3.0f);

            if (RangerNetwork.OffLine)
            {
                // Offline play removes any object tagged NetManager.
                GameObject netManager = GameObject.FindGameObjectWithTag("NetManager");
                if (netManager != null)
                {
                    Destroy(netManager);
                }
            }
        }

        private void CarrowLock()
        {
            List<TopItem> playerList = cb.GetAllPlayerAndAiList();
            // Sorted only to find the current leader; ranks are not assigned here.
            List<TopItem> playerSortList = playerList.OrderByDescending(a => a.Score).ToList();

            Beacon beacon = carrowLock.GetComponent<Beacon>();

            if(playerSortList.Count > 0)
            {
                if(playerSortList[0].PlayerObject != null)
                {
                    // The beacon points from the local tank to the top scorer; if the local player
                    // leads, both ends are the same tank. It needs Tank.LocalPlayerInstance to be
                    // set.
                    beacon.target = playerSortList[0].PlayerObject.transform;
                    beacon.player = Tank.LocalPlayerInstance.transform;
                }
            }
        }

        private void ShowLastTime()
        {
            // The same remaining-time formula as MeleeController.Update, read from the shared
            // timeCache.
            int time = MeleeController.MELEE_TIME - cb.timeCache;
            if (time >= 0)
            {
                // Formats as minutes and zero-padded seconds, e.g. 125 becomes "2:05". Negative
                // values leave the last text in place.
                txtLastTime.text = (time / 60) + ":" + (time % 60).ToString("d2");
            }
        }

        private void getPing()
        {
            txtPing.text = string.Format("Ping:{0}", RangerNetwork.GetPing());
        }

        private void Update()
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    setPanel.GetComponent<UIPanelBase>().Show(true);
                }
            }

            playerControl();
        }

        public void playerControl()
        {
            // Does nothing until the controller has spawned the local character.
            if (cb.character)
            {
                Vector3 dir = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
                Tank tank = cb.character.GetComponent<Tank>();
                // The squared-length threshold treats tiny stick drift as no input.
                if (dir.sqrMagnitude > 0.001f)
                {
                    tank.SenstiveMove(dir);
                    tank.movementImage.gameObject.SetActive(true);
                    // The arrow stretches with stick strength: a full diagonal (1,1) has
                    // sqrMagnitude 2, giving an x scale of 2.0.
                    tank.movementImage.transform.localScale = new Vector2(1.0f + dir.sqrMagnitude / 2, 1.0f);
                }
                else
                {
                    tank.movementImage.gameObject.SetActive(false);
                    if (tank != null)
                    {
                        if (tank.audioSource != null)
                        {
                            tank.audioSource.Stop();
                        }
                    }
                }
            }
        }

        public void CancelButtonClick()
        {
            // The network score is cleared before returning to the Main scene.
            ScoreExtensions.SetScore(RangerNetwork.player, 0);
            sceneFader.FadeTo("Main"); 
        }

        public void ShowFailurePanel()
        {
            failurePanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowSuccessPanel()
        {
            suceessPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowGameEndPanel()
        {
            // Hides the in-match HUD, which also stops its Update, before showing the end canvas.
            gameObject.SetActive(false);
            gameEndUICanvas.SetActive(true);
            gameEndPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowGameEndRankPanel()
        {
            gameEndRankPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }
        public void ShowGameEndDataPanel()
        {
            gameEndDataPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowSetPanel()
        {
            setPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowResetPanel()
        {
            resetPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void renderTop()
        {
            // The whole list is rebuilt on each call rather than updated in place.
            GameObjectEx.RemoveAllChildren(topPanel);
            List<TopItem> playerList = cb.GetAllPlayerAndAiList();
            var ordered = playerList.OrderByDescending(a => a.Score);
            int index = 0;
            foreach(var item in ordered)
            {
                index++;
                GameObject go = Instantiate(battleTopItemPerfabs, topPanel.transform);
                go.transform.localScale = new Vector2(1.0f, 1.0f);
                BattleTopItem bt = go.GetComponent<BattleTopItem>();
                bt.txtName.text = item.Name;
                bt.txtScore.text = item.Score.ToString();
                bt.txtSort.text = index.ToString();
                // Ranks 1 to 3 get medal sprites. Rows after the first hide oneIcon, and rows
                // after the third lose their icon Image entirely.
                if(index == 1)
                {
                    Sprite sp = Resources.Load<Sprite>("Graphics/UI/ui-top-one");
                    bt.icon.sprite = sp;
                }
                else if(index == 2)
                {
                    Sprite sp = Resources.Load<Sprite>("Graphics/UI/ui-top-two");
                    bt.icon.sprite = sp;
                    bt.oneIcon.gameObject.SetActive(false);
                }
                else if(index == 3)
                {
                    Sprite sp = Resources.Load<Sprite>("Graphics/UI/ui-top-three");
                    bt.icon.sprite = sp;
                    bt.oneIcon.gameObject.SetActive(false);
                }
                else
                {
                    bt.oneIcon.gameObject.SetActive(false);
                    Destroy(bt.icon.transform.GetComponent<Image>());
                }

                // The local player's row is tinted green.
                if (item.IsMine)
                {
                    bt.txtName.color = Color.green;
                    bt.txtScore.color = Color.green;
                }

                // The check runs after the row is built, so at most six rows are shown.
                if (index > 5)
                {
                    break;
                }
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            bool wasPaused = isPaused;
            isPaused = pauseStatus;
            if (isPaused)
            {
                // Going to the background leaves the room if one is joined.
                if (RangerNetwork.room != null)
                {
                    RangerNetwork.LeaveRoom();
                }
            }
            else if (wasPaused)
            {
                // Returning from a pause goes back to the Main scene instead of resuming the
                // match.
                sceneFader.FadeTo("Main");
            }
        }
    }
}
