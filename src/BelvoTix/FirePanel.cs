/*
 * Drag-to-fire control for the controlled tank. A press arms a shot if the tank can fire, shows
 * its power slider and spawns a target marker. Dragging turns the turret toward the drag
 * direction, sets the slider and moves the marker out along the turret by the drag length. A
 * release fires with a range taken from the drag length and a charge taken from the hold time,
 * then hides the slider and removes the marker. isBegin ties the three events together, so a
 * release fires only after an accepted press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace BelvoTix
{
    /// <summary>
    /// 直接发射炮弹
    /// </summary>
    public class FirePanel : MonoBehaviour
    {
        /// <summary>
        /// Drag length in pixels that spans the range from 5 up to the tank's AttackRange.
        /// </summary>
        const float SLIDE_DISTANCE = 370;
        /// <summary>
        /// SLIDE_MAX and SLIDE_MIN are the slider values for the longest and shortest shot.
        /// </summary>
        const float SLIDE_MAX = 45;
        const float SLIDE_MIN = 10;
        /// <summary>
        /// 按钮按下的位置
        /// </summary>
        private Vector3 beginPoint;
        /// <summary>
        /// 是否开始滑动了
        /// </summary>
        private bool isBegin = false;
        /// <summary>
        /// 按钮抬起的位置
        /// </summary>
        private Vector3 endPoint;
        /// <summary>
        /// 准备时的时间
        /// </summary>
        private float beginTime;
        /// <summary>
        /// 按钮抬起的时间 - 按下的时间
        /// </summary>
        private float endTime;
        //控制器
        private ControllerBase cb;
        //Target
        public GameObject targetMark;
        /// <summary>
        /// Slope and offset of the line from fire range to slider value, recomputed on each drag
        /// from AttackRange.
        /// </summary>
        float k = 0;
        float b = 0;
        public Tank tankModel;

        //目标预制体的Rate
        float targetMarkRate = 0f;

        // Use this for initialization
        void Start()
        {
            // The pointer listeners are attached to this object, so a press has to start on it.
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
            EventTriggerListener.Get(gameObject).onDown = FireButtonDown;
            EventTriggerListener.Get(gameObject).onUp = FireButtonUp;
            EventTriggerListener.Get(gameObject).onDrag = FireButtonDrag;
        }

        //按下操作
        private void FireButtonDown(GameObject go, PointerEventData eventData)
        {
            if (cb.character)
            {
                if (tankModel == null) tankModel = cb.character.GetComponent<Tank>();
                //防止子弹连发
                if (tankModel != null && tankModel.CanFire())
                {
                    // Nothing is armed while the tank cannot fire, so a release in that state does
                    // nothing.
                    beginPoint = eventData.position;
                    isBegin = true;
                    tankModel.slider.gameObject.SetActive(true);
                    beginTime = Time.time;
                    //目标预制处理
                    if (targetMark != null)
                    {
                        // A marker left from an earlier press is removed, so only one exists at a
                        // time.
                        Destroy(targetMark);
                    }
                    GameObject cube = Instantiate(tankModel.targetPrefabs, tankModel.transform.position, Quaternion.identity);
                    targetMark = cube;
                    // Zero keeps the marker hidden in Update until the first drag sets a range.
                    targetMarkRate = 0f; 

                }
            }

        }

        //抬起操作
        private void FireButtonUp(GameObject go, PointerEventData eventData)
        {
            endPoint = eventData.position;
            //发射炮弹
            if (cb.character && isBegin)
            {
                endTime = Time.time;
                //进行一次射击
                if (tankModel == null) tankModel = cb.character.GetComponent<Tank>();
                if (tankModel != null)
                {
                    float fireRate = GetFireRate(beginPoint, endPoint, tankModel);
                    // Hold time in seconds, capped at 1; for example, a 1.4 second hold gives 1.
                    float expandTime = endTime - beginTime;
                    if (expandTime > 1) expandTime = 1;                    
                    //准备就绪
                    if (tankModel.CanFire())
                    {
                        // CanFire is checked again at release; if it fails, no shot is fired, but
                        // the slider is still reset and the marker removed.
                        tankModel.Fire(fireRate,expandTime);
                        if(GlobalManager.modeCategory == ModeCategory.Royale)
                        {
                            // In Royale mode each shot also uses the shell prop.
                            tankModel.UseProp(Tank.SHELL_PROP_ID);
                        }
                    } 
                    //滑动块归位
                    tankModel.slider.gameObject.SetActive(false);
                    tankModel.slider.value = tankModel.slider.minValue;
                }
                if (targetMark != null)
                {
                    Destroy(targetMark);
                }
            }
            // Cleared on every release, even one that did not fire.
            isBegin = false;
        }

        /// <summary>
        /// 获取开火系数
        /// </summary>
        private float GetFireRate(Vector3 start, Vector3 end,Tank model)
        {
            // Maps drag length linearly onto the range 5 to AttackRange. With AttackRange 15 the
            // divisor is 370 / 10 = 37 pixels per unit, so a 185 pixel drag gives 10, and any drag
            // of 370 pixels or more is capped at 15.
            float rate = 5 + Vector2.Distance(start, end) / (SLIDE_DISTANCE / (model.AttackRange - 5));
            if (rate > model.AttackRange) rate = model.AttackRange;
            return rate;
        }

        //拖拽操作
        //进度条拖动功能
        private void FireButtonDrag(GameObject go, PointerEventData eventData)
        {
            if (isBegin)
            {
                //瞄准方向
                Vector2 pointCricle = eventData.position - new Vector2(beginPoint.x, beginPoint.y);

                if (cb.character)
                {
                    if (tankModel == null) tankModel = cb.character.GetComponent<Tank>();
                    if (tankModel != null)
                    {
                        // With AttackRange 15, k = 35 / 10 = 3.5 and b = 45 - 52.5 = -7.5, so
                        // range 5 gives slider 10, range 10 gives 27.5 and range 15 gives 45.
                        k = (SLIDE_MAX - SLIDE_MIN) / (tankModel.AttackRange - 5);
                        b = SLIDE_MAX - k * tankModel.AttackRange;
                        float fireRate = GetFireRate(beginPoint, eventData.position, tankModel);
                        //炮筒朝向
                        float angle = Mathf.Atan2(pointCricle.x, pointCricle.y) * 180f / Mathf.PI + 60f;
                        // The angle comes from the drag vector's screen x and y in degrees, plus a
                        // fixed 60 degree offset. It is set as a world rotation about the y axis.
                        tankModel.turrent.transform.rotation = Quaternion.AngleAxis(angle, new Vector3(0, 1, 0));
                        //坦克气力条
                        tankModel.slider.value = k * fireRate + b;
                        //目标预制偏移处理
                        targetMarkRate = fireRate + 1;
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            //目标同步
            if (targetMark != null)
            {
                if (cb.character)
                {
                    if (tankModel == null) tankModel = cb.character.GetComponent<Tank>();
                    if (tankModel != null)
                    {
                        // A rate below 5 means no drag has happened since the press, so the marker
                        // stays hidden.
                        if (targetMarkRate < 5)
                        {
                            targetMark.gameObject.SetActive(false);
                        }
                        else
                        {
                            targetMark.gameObject.SetActive(true);
                        }
                        // The marker sits targetMarkRate units ahead along the turret's local z
                        // axis, at a fixed height of 0.1, so it follows the turret as it turns.
                        Vector3 dest = tankModel.turrent.transform.TransformPoint(0, 0, targetMarkRate);
                        targetMark.transform.position = new Vector3(dest.x, 0.1f, dest.z);
                    }
                }
            }
        }
    }
}
