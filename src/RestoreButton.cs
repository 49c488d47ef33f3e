/*
 * One button in the restore panel that uses a healing prop from the local player's tank. PropClick
 * first checks that the local tank exists and that PropCanUse allows this ID. It then applies the
 * effect for ID 4, 5 or 6 and calls UseProp only when the tank is below LifeBase, so the prop is
 * not spent at full life. Other IDs do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestoreButton : MonoBehaviour
{

    public Text txtTitle;

    public int ID;

    public Image icon;

    public Text txtCount;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PropClick()
    {
        if (BelvoTix.Tank.LocalPlayerInstance != null)
        {
            BelvoTix.Tank tank = BelvoTix.Tank.LocalPlayerInstance.GetComponent<BelvoTix.Tank>();
            if (tank != null)
            {
                if (tank.PropCanUse(this.ID))
                {
                    switch (this.ID)
                    {
                        case 4:
                            if (tank.Life < tank.LifeBase)
                            {
                                // ID 4 adds 30 life at once.
                                tank.AddLife(30);
                                tank.UseProp(this.ID);
                            }
                            break;
                        case 5:
                            if (tank.Life < tank.LifeBase)
                            {
                                BelvoTix.AddLifeBuff alf = new BelvoTix.AddLifeBuff();
                                // ID 5 adds a buff of kind ExecuteCategory.周期 with value 12,
                                // interval 1, ending 5 seconds from now.
                                alf.ExecuteCategory = ExecuteCategory.周期;
                                alf.IntervalTime = 1;
                                alf.EndTime = Time.time + 5;
                                alf.PropID = ID;
                                alf.value = 12;

                                tank.addLocalBuff(alf);
                                tank.UseProp(this.ID);
                            }
                            break;
                        case 6:
                            if (tank.Life < tank.LifeBase)
                            {
                                BelvoTix.AddLifeBuff alf = new BelvoTix.AddLifeBuff();
                                alf.ExecuteCategory = ExecuteCategory.周期;
                                alf.IntervalTime = 2;
                                alf.EndTime = Time.time + 10;
                                alf.PropID = ID;
                                // ID 6 uses a fifth of LifeBase as its value, with an interval of
                                // 2, for 10 seconds; LifeBase 100 gives a value of 20.
                                alf.value = tank.LifeBase / 5;

                                tank.addLocalBuff(alf);
                                tank.UseProp(this.ID);
                            }
                            break;
                    }


                }
            }
        }
    }

}
