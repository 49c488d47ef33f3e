/*
 * Tracks a capture point that tanks contest and that earns its owning team resources. Tanks
 * entering the trigger are recorded in occupiers with the time their stay began. Every frame,
 * outside the protection window, the occupiers are scanned about once a second. A tank from
 * another camp that has stayed PROCESS_TIME seconds takes the point, locally and by RPC to other
 * clients. Capture starts a PROTECTION_TIME pause, after which every occupier's timer restarts.
 * Separately, every PROCESS_TIME seconds the master client adds one to the owning team's room
 * counter, capped at RESOURCES_MAX.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BelvoTix;
using RangerNet;
using UnityEngine.UI;
using DG.Tweening;

//资源点脚本

public class ResourcePoint : RangerMonoBehaviour {

    /// <summary>
    /// Picks the capture message in ShowOccupiedInfo; only 1, 2 and 3 yield text.
    /// </summary>
    public int ID;
    /// <summary>
    /// 资源最大值
    /// </summary>
    private const int RESOURCES_MAX = 100;
    /// <summary>
    /// Camp.None earns nothing in AddResource; only OccupiedRPC changes the owner.
    /// </summary>
    public Camp camp;//资源所有者
    /// <summary>
    /// Minimum gap in seconds between occupier scans outside protection.
    /// </summary>
    private float processInterval = 1f;//资源点保有的间隔时间
    /// <summary>
    /// Serves as both the AddResource repeat period and the stay needed to capture.
    /// </summary>
    private const float PROCESS_TIME = 2f; //保有该据点需要的时间
    private const float PROTECTION_TIME = 10f;  //被占领后到该据点收益的保护时间

    //进度条
    private TeamUIController tuc;

    /// <summary>
    /// Filled in OnTriggerEnter only for locally owned tanks not of the owning camp.
    /// </summary>
    public List<Occupier> occupiers = new List<Occupier>(); //占领该据点的
    /// <summary>
    /// Time.time of the last scan or protection end. Capture is followed by this being reset, so
    /// protection is timed from the capture.
    /// </summary>
    private float timeCache;//计时器要用的缓存
    private bool isProtection; //占领后的保护标志

    //材质
    public Material redMaterial;
    public Material blueMaterial;

    private void Start()
    {
        tuc = GameObject.Find("UI").GetComponent<TeamUIController>();
        // First call comes at once, then one every 2 seconds.
        InvokeRepeating("AddResource", 0f, PROCESS_TIME);
    }

    private void AddResource()
    {
        // Only the master client writes the counters, so other clients never add.
        if (RangerNetwork.IsMasterClient && RangerNetwork.room != null)
        {
            // The cast below expects "TeamRed" and "TeamBlue" to hold ints.
            var hashTable = RangerNetwork.room.CustomProperties;
            if (camp != Camp.None)
            {
                // Any camp other than Red reaching here is treated as Blue.
                if (camp == Camp.Red)
                {
                    int team = (int)hashTable["TeamRed"];
                    team++;
                
                    // Example: 100 becomes 101, then is clamped back to 100.
                    if (team > RESOURCES_MAX)
                    {
                        team = RESOURCES_MAX;
                    }

                    hashTable["TeamRed"] = team;
                    RangerNetwork.room.SetCustomProperties(hashTable, null, false);
                }
                else
                {
                    int team = (int)hashTable["TeamBlue"];
                    team++;

                    if (team > RESOURCES_MAX)
                    {
                        team = RESOURCES_MAX;
                    }
                    hashTable["TeamBlue"] = team;
                    RangerNetwork.room.SetCustomProperties(hashTable, null, false);
                }
            }      
        }
        
    }

    private void Update()
    {
        ResourcePointHandel();
    }

    /// <summary>
    /// 据点服务器端的处理
    /// </summary>
    private void ResourcePointHandel()
    {
            //1.如果处于保护状态，那么统一计算10秒后的情况   
            if (isProtection)
            {
                //2.10秒后进度条处理
                if (Time.time - timeCache >= PROTECTION_TIME)
                {
                    isProtection = false;

                    //保护时间结束后重新计算蹲守坦克的占领时间
                    foreach (var occupier in occupiers)
                    {
                        //清空每辆坦克的蹲在据点上面的时间
                        occupier.ProcessTime = Time.time;

                        //3.启动保有进度条
                        if (occupier.Tank != null && occupier.Tank.gameObject.tag == "Tank" && occupier.Tank.Camp != camp)
                        {
                            var occupationProcessBar = tuc.occupationProcessBar.GetComponent<OccupationProcessBar>();
                            occupationProcessBar.StartProcess(PROCESS_TIME, this);
                        }
                    }
                    // Restarts interval timing so the first scan comes processInterval after
                    // protection ends.
                    timeCache = Time.time;
                }  
            }
            else
            {
                //没有在保护状态的才进行占领的判断
                //1.扫描是否有其他势力的坦克蹲守该据点2秒以上，有就转换势力
                if (Time.time - timeCache > processInterval)
                {
                    // Only the first qualifying occupier captures; same-camp entries left in the
                    // list are skipped by the camp check.
                    foreach (var occupier in occupiers)
                    {
                        //满足占据时间>=2秒 && 不为空 && 保有该据点的和自己阵营的坦克的阵营不相同
                        if (Time.time - occupier.ProcessTime >= PROCESS_TIME && occupier.Tank != null && occupier.Tank.Camp != camp)
                        {
                            // Applied locally first, then sent only to others, so the sender does
                            // not apply it twice.
                            OccupiedRPC(new object[] { occupier.Tank.Camp });
                            rangerView.RPC("OccupiedRPC", CustomTarget.Others, new object[] { occupier.Tank.Camp });
                            break;
                        }
                    }

                    timeCache = Time.time;
                } 
            }    
    }

    [RunRPC]
    public void OccupiedRPC(object[] param)
    {
        // param[0] must carry a Camp value.
        var newcamp = (Camp)param[0];
        camp = newcamp;

        isProtection = true;

        SetMaterial(camp);

        var occupationProcessBar = tuc.occupationProcessBar.GetComponent<OccupationProcessBar>();
        // Hides the bar for this point; the protection branch restarts it later.
        occupationProcessBar.StopProcess(this);
        ShowOccupiedInfo(newcamp);
    }

    private void OnTriggerEnter(Collider collider)
    {
     
            // Both tags can occupy, but only "Tank" drives the progress bar.
            if (collider.gameObject.tag == "Tank" || collider.gameObject.tag == "Enemy")//只有攻防方都可以开始占领
            {
                var tankModel = collider.gameObject.GetComponent<Tank>();

                // Entering tanks already of the owning camp are ignored.
                if (tankModel != null && tankModel.rangerView.isMine && tankModel.Camp != camp)
                {
                    // 没有的话就新加一个，记录它的占领开始时间，1地址2占领时间
                    var occupier = occupiers.FirstOrDefault(a => a.Tank == tankModel);
                    // A re-entering tank keeps one entry and its original start time.
                    if (occupier == null)
                    {
                        occupiers.Add(new Occupier
                        {
                            Tank = tankModel,
                            ProcessTime = Time.time
                        });
                    }


                    //3.启动保有进度条
                    if (!isProtection && tankModel.gameObject.tag == "Tank")
                    {
                        var occupationProcessBar = tuc.occupationProcessBar.GetComponent<OccupationProcessBar>();
                        occupationProcessBar.StartProcess(PROCESS_TIME, this);
                    }

                }//End of if

            }//End of if
       

    }

    private void OnTriggerExit(Collider collider)
    {
            if (collider.gameObject.tag == "Tank" || collider.gameObject.tag == "Enemy")
            {
                var tankModel = collider.gameObject.GetComponent<Tank>();

                // No camp check here, so a tank is removed even after the point changed owner.
                if (tankModel != null && tankModel.rangerView.isMine)
                {
                    //使用地址找存储的地址索引
                    int index = occupiers.FindIndex(a => a.Tank == tankModel);

                    // FindIndex gives -1 when the tank was never recorded.
                    if (index >= 0)
                    {
                        occupiers.RemoveAt(index);
                    }

                    //3.停止保有进度条
                    if (tankModel.gameObject.tag == "Tank")
                    {
                        var occupationProcessBar = tuc.occupationProcessBar.GetComponent<OccupationProcessBar>();
                        occupationProcessBar.StopProcess(this);
                    }


                }//End of if           
    }

    }//End of OnTrriggerExit

    /// <summary>
    /// 根据阵营设置资源据点的颜色
    /// </summary>
    /// <param name="camp"></param>
    private void SetMaterial(Camp camp)
    {
        // Any camp other than Red, None included, gets the blue material.
        if (camp == Camp.Red)
        {
            transform.GetComponent<Renderer>().material = redMaterial;
        }
        else
        {
            transform.GetComponent<Renderer>().material = blueMaterial;
        }

    }

    private void ShowOccupiedInfo(Camp camp)
    {
        // Stays empty if the camp is neither Red nor Blue.
        string typeString = string.Empty;
        string campString = string.Empty;
      
        if (camp == Camp.Red)
        {
            campString = "<color=#FF0000B0>"+GameData.getText("120")+"</color>";
        }
        else if(camp == Camp.Blue)
        {
            campString = "<color=#000CFFB0>" + GameData.getText("121") + "</color>"; 
        }

        // Other IDs leave typeString empty, and that is still passed to ShowTips.
        switch (ID)
        {
            case 1:
                typeString = string.Format(GameData.getText("133"), campString);
                break;
            case 2:
                typeString = string.Format(GameData.getText("134"), campString);
                break;
            case 3:
                typeString = string.Format(GameData.getText("135"), campString);
                break;
        }

        TipsUtils.ShowTips(typeString);
    }


}

/// <summary>
/// Pairs a tank with the Time.time its current stay is counted from.
/// </summary>
public class Occupier
{
    public Tank Tank
    {
        get;
        set; }

    public float ProcessTime
    {
        get;
        set;
    }
}
