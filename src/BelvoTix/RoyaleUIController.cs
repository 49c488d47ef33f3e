/*
 * Drives the royale match HUD. Once-per-second timers refresh the ping, the remaining-player
 * count, the clock and a minimap, while Update turns joystick input into moves of the controller's
 * character tank. RoyaleController calls ShowAircraftUI and ShowGameEndDataPanel and writes the
 * kill and death texts. ParachuteClick calls back into Parachute before swapping to the landed
 * buttons. Both controller references come from the object named Controller. Pausing the
 * application leaves the room, and resuming after a pause fades to the Main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using RangerNet;

namespace BelvoTix
{
    public class AircfaftLine
    {
        public GameObject startPoint;
        public GameObject endPoint;
    }

    public class RoyaleUIController : MonoBehaviourBase
    {
        //开始血量低了时候的效果
        public GameObject damageFlash;
        public SceneFader sceneFader;


        /// <summary>
        /// Used for the clock value and the controlled character; rc, found on the same object,
        /// serves the royale-specific calls.
        /// </summary>
        private ControllerBase cb;
        public Text txtPing;
        //游戏唯一背景音乐
        public AudioClip bgmClip;

        public GameObject setPanel;
        public GameObject gameEndPanel;
        /// <summary>
        /// 竞技结束后 显示的排行榜
        /// </summary>
        public GameObject gameEndRankPanel;
        /// <summary>
        /// 竞技结束后 显示的数据
        /// </summary>
        public GameObject gameEndDataPanel;

        /// <summary>
        /// 游戏结束后显示了明亮的ui  关闭所有的ui
        /// </summary>
        public GameObject gameEndUICanvas;

        public Text txtLastPerson;
        public Text txtTime;

        public Text killCountText;
        public Text deadCountText;

        private RoyaleController rc;

        public Button btnParachute;

        public GameObject smallMap;
        public GameObject smallMapCircle;
        public GameObject smallPerfabs;

        public GameObject btnExpress;

        public GameObject safeCircleImagePerfab;
        public GameObject bombCircleImagePerfab;

        new void Start()
        {
            // Both lookups need an object named Controller to exist when Start runs.
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
            rc = GameObject.Find("Controller").GetComponent<RoyaleController>();
            txtPing.text = string.Empty;
            if (!RangerNetwork.OffLine)
            {
                // Ping is polled only when online.
                InvokeRepeating("getPing", 0, 1);
            }
            playBackGroundMusic(this.bgmClip);
            InvokeRepeating("ShowRemainPerson", 0, 1);
            InvokeRepeating("ShowLastTime", 0, 1);
            InvokeRepeating("RenderSmallMap", 0, 1);

            // 测试模式下，删除掉NetManager
            if (RangerNetwork.OffLine)
            {
                GameObject go = GameObject.FindGameObjectWithTag("NetManager");
                if (go != null)
                {
                    Destroy(go);
                }
            }
        }

        /// <summary>
        /// ping
        /// </summary>
        void getPing()
        {
            txtPing.text = "Ping:" + RangerNetwork.GetPing().ToString();
        }

        public void ShowAircraftUI()
        {
            btnParachute.gameObject.SetActive(true);
            btnExpress.SetActive(false);
        }

        public void ShowLandUI()
        {
            btnParachute.gameObject.SetActive(false);
            btnExpress.SetActive(true);
        }

        private void ShowLastTime()
        {
            // Whole minutes come from integer division and two-digit seconds from the remainder,
            // so a timeCache of 125 shows as 2:05.
            txtTime.text = cb.timeCache / 60 + ":" + (cb.timeCache % 60).ToString("d2");
        }

        private void ShowRemainPerson()
        {
            int count = rc.GetPlayerAndAICount();
            txtLastPerson.text = string.Format(GameData.getText("154"), count);
        }

        void Update()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android, Unity reports the system back button as KeyCode.Escape.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    //点击设置按钮
                    setPanel.GetComponent<UIPanelBase>().Show();
                }
            }
            playerControl();
        }
        public void playerControl()
        {
            // Does nothing until the controller has a character, which RoyaleController.SpawPlayer
            // assigns when the player parachutes.
            if (cb.character)
            {
                Vector3 input = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
                //移动操作

                Tank tank = cb.character.GetComponent<Tank>();
                // The dead zone is on the squared length, about 0.03 of stick travel; below it the
                // direction image hides and the engine sound stops.
                if (input.sqrMagnitude > 0.001)
                {
                    tank.SenstiveMove(input);

                    tank.movementImage.gameObject.SetActive(true);
                    //根据方向进行摇杆的缩放 其实只是在基础位置上进行了x方向的增减
                    tank.movementImage.transform.localScale = new Vector2(1 + input.sqrMagnitude / 2, 1);

                }
                else
                {
                    tank.movementImage.gameObject.SetActive(false);

                    //停止移动的声音
                    if (tank != null && tank.audioSource != null)
                    {
                        tank.audioSource.Stop();
                    }
                }
            }
        }

        public void ShowGameEndDataPanel()
        {
            // Deactivating this HUD object and enabling the end canvas swaps the whole match UI
            // for the result screen.
            this.gameObject.SetActive(false);
            this.gameEndUICanvas.SetActive(true);

            gameEndDataPanel.gameObject.GetComponent<UIPanelBase>().Show();
        }


        public void ParachuteClick()
        {
            // Parachute sets the Battle state, which stops the Aircraft state from calling this
            // every frame.
            rc.Parachute();
            this.ShowLandUI();
        }

        public void ShowSetPanel()
        {
            //显示设置界面
            setPanel.gameObject.GetComponent<UIPanelBase>().Show();
        }



        /// <summary>
        /// 每秒执行
        /// </summary>
        public void RenderSmallMap()
        {
            //清空小地图上历史内容
            smallMap.RemoveAllChildren();
            // Both containers are cleared each second because every marker below is rebuilt from
            // scratch.
            smallMapCircle.RemoveAllChildren();

            //渲染小地图 
            GameObject safeGo = GameObject.FindGameObjectWithTag("SafePlace");
            if (safeGo != null)
            {
                SafePlace sp = safeGo.GetComponent<SafePlace>();
                // Half of 95% of the map rect is the scale from world units to panel units. With a
                // 200×200 rect and mapSize (150, 150), the half-size is 95. A zone at x = 75 then
                // sits 47.5 right of center, and a radius of 40 becomes a diameter of 2 × 95 × 40
                // / 150 ≈ 50.7.
                Vector2 panelSize = smallMap.GetComponent<RectTransform>().sizeDelta * 0.95f / 2;

                GameObject go = GameObject.Instantiate(safeCircleImagePerfab, smallMap.transform, false);
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(panelSize.x * 2 * sp.r / rc.mapSize.x,
                    panelSize.y * 2 * sp.r / rc.mapSize.y);
                go.GetComponent<RectTransform>().anchoredPosition = new Vector2(panelSize.x * safeGo.transform.localPosition.x / rc.mapSize.x,
                    panelSize.y * safeGo.transform.localPosition.z / rc.mapSize.y);

            }

            //渲染炸弹的
            GameObject bombGo = GameObject.FindGameObjectWithTag("BombPlace");
            if (bombGo != null)
            {
                BombPlace bp = bombGo.GetComponent<BombPlace>();
                Vector2 panelSize = smallMap.GetComponent<RectTransform>().sizeDelta * 0.95f / 2;
                // The bomb circle goes under smallMapCircle, while the safe circle and markers go
                // under smallMap.
                GameObject go = GameObject.Instantiate(bombCircleImagePerfab, smallMapCircle.transform, false);
                go.GetComponent<RectTransform>().sizeDelta = new Vector2(panelSize.x * 2 * bp.r / rc.mapSize.x,
                    panelSize.y * 2 * bp.r / rc.mapSize.y);
                go.GetComponent<RectTransform>().anchoredPosition = new Vector2(panelSize.x * bombGo.transform.localPosition.x / rc.mapSize.x,
                    panelSize.y * bombGo.transform.localPosition.z / rc.mapSize.y);

            }

            //存活的那几个人
            Vector2 smallMapPanelSize = smallMap.GetComponent<RectTransform>().sizeDelta * 0.95f / 2;
            GameObject selfGo = Tank.LocalPlayerInstance;
            // The local tank takes priority; before the player has dropped, the aircraft's
            // position is marked instead.
            if (selfGo != null)
            {
                //渲染当前坦克的位置
                GameObject go = GameObject.Instantiate(smallPerfabs, smallMap.transform, false);
                go.GetComponent<RectTransform>().anchoredPosition = new Vector2(smallMapPanelSize.x * selfGo.transform.localPosition.x / rc.mapSize.x,
                    smallMapPanelSize.y * selfGo.transform.localPosition.z / rc.mapSize.y);
            }
            else
            {
                GameObject airGo = GameObject.FindGameObjectWithTag("Aircraft");
                if (airGo != null)
                {
                    //渲染飞机的位置
                    GameObject go = GameObject.Instantiate(smallPerfabs, smallMap.transform, false);
                    go.GetComponent<RectTransform>().anchoredPosition = new Vector2(smallMapPanelSize.x * airGo.transform.localPosition.x / rc.mapSize.x,
                        smallMapPanelSize.y * airGo.transform.localPosition.z / rc.mapSize.y);
                }
            }


        }

        #region 应用暂停时离开房间
        private bool isPaused = false;

        void OnApplicationPause(bool pauseStatus)
        {
            // wasPaused keeps the previous state, so an unpause that follows no real pause, such
            // as the one Unity sends at start-up, does nothing.
            bool wasPaused = isPaused;
            isPaused = pauseStatus;
            if (isPaused)
            {
                //离开房间
                if (RangerNetwork.room != null)
                {
                    RangerNetwork.LeaveRoom();
                }
            }
            else if (wasPaused)
            {
                sceneFader.FadeTo("Main");
            }
        }
        #endregion

    }
}
