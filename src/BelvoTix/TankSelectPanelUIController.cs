/*
 * Drives the tank selection screen: the player pages through the configured tanks, sees each one's
 * stat bars and skills on a preview model, buys locked tanks with gold, sets the battle tank, and
 * picks colors and decorations that are saved per tank in the user data. Show loads the config
 * tables once and moves to the tank currently marked for battle. Start reads those tables to
 * compute stat maxima, localize labels, build one color item per color and wire the color and
 * decoration sub-panels. ChangeTank and UpdateTankState swap the preview model and refresh the
 * view from currentIndex. changeColor and the sub-panel callbacks write choices back through
 * saveSelectedSkinData.
 */
using LitJson;
using Common;

namespace BelvoTix
{
    using System.Collections.Generic;
    using System.Linq;
    using Tanks.UI;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using UnityEngine.Advertisements;

    /// <summary>
    /// Show must run before Unity calls Start, because Start reads the tankDatas and colorDatas
    /// lists that Show loads.
    /// </summary>
    public class TankSelectPanelUIController : UIPanelBase
    {



        public Text txtTitle;

        public Text TankTitle;
        public Text TankDescription;

        public Image lifeInfo;
        public Image moveSpeedInfo;
        public Image powerInfo;
        public Image shootSpeedInfo;

        /// <summary>
        /// Position in tankDatas of the tank on display. ChangeTank moves it by the button
        /// direction, and UpdateTankState ignores values outside the list.
        /// </summary>
        private int currentIndex = 0;

        private int inbattleIndex = 0;

        private TankData currentTank;

        private List<TankData> tankDatas;

        private List<AbilityCategoryData> abilityCategoryDatas;

        private List<AbilityData> abilityDatas;

        public Button btnSelect;
        public Button btnNext;
        public Button btnPre;

        public Button btnDecoration;

        /// <summary>
        /// Largest value of each stat across all tanks, filled in Start. updateInfo divides by
        /// these values to size the stat bars.
        /// </summary>
        private int maxLife = 0;
        private int maxMoveSpeed = 0;
        private int maxPower = 0;
        private int maxShootSpeed = 0;

        public Text labLife;
        public Text labPower;
        public Text labMoveSpeed;
        public Text labShootSpeed;


        public GameObject lockMask;

        public GameObject costInSelectButton;

        public GameObject textInSelectButton;

        /// <summary>
        /// Mirrors the displayed tank's IsUnLocked flag. While it is false, changeColor does
        /// nothing and SelectTankBattle offers a purchase instead.
        /// </summary>
        private bool isTankUnlocked;

        /// <summary>
        /// TankPreviewRenderer 对象
        /// </summary>
        public GameObject tankPreview;

        /// <summary>
        /// 选择装饰器面板
        /// </summary>
        public DecorationSelectPanelUIController decorationSelectPanel;


        /// <summary>
        /// 颜色解锁面板控制
        /// </summary>
        public ColorPreviewPanelController colorPreviewPanel;

        /// <summary>
        /// 不同颜色的塔克数据
        /// </summary>
        private List<ColorData> colorDatas;

        /// <summary>
        /// Color id to restore when a color preview is cancelled. It is -1 until a saved or chosen
        /// color sets it.
        /// </summary>
        private int originColorId = -1;

        /// <summary>
        /// 装饰器数据
        /// </summary>
        private List<DecorationData> decorationDatas;

        /// <summary>
        /// Decoration id captured by showDecorationSelectPanel so that a cancelled selection can
        /// put it back. A value of 0 or less means no decoration.
        /// </summary>
        private int originDecorationId = -1;

        /// <summary>
        /// 颜色选择面板
        /// </summary>
        public GameObject colorSelectPanel;

        /// <summary>
        /// 颜色选择项预设
        /// </summary>
        private GameObject colorSelectPrefab;


        /// <summary>
        /// 当前显示的模型对象
        /// </summary>
        private GameObject tankDisplayObj;


        /// <summary>
        /// 显示之后触发
        /// </summary>
        /// <param name="useAnimation"></param>
        public override void Show(bool useAnimation = true)
        {
            base.Show(useAnimation);

            var user = GlobalManager.getUserData();

            // Config tables are loaded only on the first Show and are reused by later calls.
            if(tankDatas==null)
            tankDatas = GameData.getAllData<TankData>();

            if(colorDatas == null)
            colorDatas = GameData.getAllData<ColorData>();

            if (decorationDatas == null)
            decorationDatas = GameData.getAllData<DecorationData>();

            if (abilityDatas == null)
                abilityDatas = GameData.getAllData<AbilityData>();

            if (abilityCategoryDatas == null)
                abilityCategoryDatas = GameData.getAllData<AbilityCategoryData>();
            //初始化选择坦克类型在配置表中的id
            var tankInBattle = user.Heros.First(h => h.IsBattle);
            // First throws if no hero is flagged IsBattle. FindIndex gives -1 if that hero has no
            // TankData row, and UpdateTankState then returns without drawing anything.
            currentIndex = tankDatas.FindIndex(i => i.ID == tankInBattle.ID);
            inbattleIndex = currentIndex;
            UpdateTankState();

            updateButtonStatus(currentIndex);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void Start()
        {
            // Loaded from Resources by relative path; each color entry below is a clone of it.
            colorSelectPrefab = (GameObject)Resources.Load("Prefabs/ColorSelectItem");


            // Example: lives of 100, 150 and 200 give maxLife 200, so a tank with 150 life gets a
            // bar scaled to 0.75.
            foreach (var i in tankDatas)
            {
                if (i.Life > maxLife)
                    maxLife = i.Life;
                if (i.MoveSpeed > maxMoveSpeed)
                    maxMoveSpeed = i.MoveSpeed;
                if (i.Power > maxPower)
                    maxPower = i.Power;
                if (i.ShootSpeed > maxShootSpeed)
                    maxShootSpeed = i.ShootSpeed;
            }

            txtTitle.text = GameData.getText("08");
            btnSelect.transform.Find("Text").GetComponent<Text>().text = GameData.getText("22");
            btnDecoration.transform.Find("Text").GetComponent<Text>().text = GameData.getText("64");

            labLife.text = GameData.getText("24");
            labPower.text = GameData.getText("25");
            labMoveSpeed.text = GameData.getText("26");
            labShootSpeed.text = GameData.getText("27");

            btnPre.gameObject.SetActive(false);

            var user = GlobalManager.getUserData();

            foreach(ColorData color in colorDatas) 
            {
                GameObject itemObj = Instantiate(colorSelectPrefab, Vector3.zero, Quaternion.identity);
                itemObj.transform.SetParent(colorSelectPanel.transform, false);

                ColorSelectItem item = itemObj.GetComponent<ColorSelectItem>();
                if (item != null)
                {
                    // A color counts as owned only when its ID is in the user's Colors list; a
                    // null list means no color is owned.
                    bool isUnlocked = user.Colors == null ? false : user.Colors.Any(i => i == color.ID);
                    item.setData(color.ID, color.Color, color.Price, isUnlocked);
                    // Clicking an item calls changeColor, which applies an owned color or opens
                    // the unlock preview for a locked one.
                    item.doChangeColor += changeColor;
                }
                else
                {
                    Debug.LogWarning("ColorSelectItem vm is null");
                }
            }

            //取消装饰器选择
            decorationSelectPanel.onCanceled += () =>
            {
                // Cancelling restores the decoration captured in showDecorationSelectPanel, or
                // removes it if there was none. Nothing is saved on this path.
                tankPreview.GetComponent<RenderTextureConsumer>().UpdateSize();

                TankDisplay tankDispaly = tankDisplayObj.GetComponent<TankDisplay>();
                if (this.originDecorationId > 0)
                {
                    tankDispaly.SetTankDecoration(decorationDatas.First(d => d.ID == originDecorationId));
                }
                else
                {
                    tankDispaly.DetachTankDecoration();
                }
            };

            //确认装饰器选择
            decorationSelectPanel.onConfirmed += delegate(int id)
            {
                tankPreview.GetComponent<RenderTextureConsumer>().UpdateSize();

                TankDisplay tankDispaly = tankDisplayObj.GetComponent<TankDisplay>();
                // An id of 0 or less means the player chose no decoration.
                if (id > 0)
                {
                    tankDispaly.SetTankDecoration(decorationDatas.First(d => d.ID == id));
                }
                else
                {
                    tankDispaly.DetachTankDecoration();
                }
                // A color of -1 leaves the saved color untouched. Any id of -1 or more, including
                // 0 for none, is stored as the decoration.
                this.saveSelectedSkinData(-1, id);
            };



            //更新信息
            updateInfo();


            //更新按钮状态
            updateButtonStatus(currentIndex);

            //取消颜色预览
            this.colorPreviewPanel.onCanceled+=()=>{
                tankPreview.GetComponent<RenderTextureConsumer>().UpdateSize();
				// Reverts the model to the color in use before the preview opened. Because
				// isUnlocked is true here, changeColor also saves that id again.
				changeColor(this.originColorId, true,null);
			};


			//颜色解锁预览确认
			this.colorPreviewPanel.onUnlocked+=(colorId)=>{
				tankPreview.GetComponent<RenderTextureConsumer>().UpdateSize();
				// A color bought in the preview panel is applied and saved in the same way as an
				// already owned color.
				changeColor(colorId,true,null);
			};
        }


        /// <summary>
        /// 改变坦克颜色
        /// </summary>
        /// <param name="colorId">目标颜色Id</param>
        /// <param name="isUnlocked">是否已经解锁</param>
        /// <param name="target">预览的颜色项</param>
        public void changeColor(int colorId, bool isUnlocked,ColorSelectItem target)
        {
            // A locked tank cannot be recolored, so clicks are ignored until the tank is bought.
            if (!isTankUnlocked)
                return;

            // First throws if colorId is not in the color table.
            ColorData colorData = colorDatas.First(i => i.ID == colorId);

            Color color = ColorUtils.hexToColor(colorData.Color);
            if (isUnlocked)
            {
                this.originColorId = colorData.ID;
                //应用选择的颜色
                TankDisplay tankDisplay = tankDisplayObj.GetComponent<TankDisplay>();
                // Passing -2 keeps the saved decoration, so only the color is written.
                this.saveSelectedSkinData(colorId, -2);
                if (tankDisplay != null)
                {
                    tankDisplay.SetTankColor(color);
                }
            }
            else
            {
				// A locked color is only previewed here. The panel's onUnlocked or onCanceled
				// callbacks, wired in Start, complete the choice.
				this.colorPreviewPanel.showPanel(this.tankDisplayObj, color, colorData.ID, colorData.Price,target);
            }
        }



        /// <summary>
        /// 改变选择坦克类型
        /// </summary>
        /// <param name="direction"></param>
        public void ChangeTank(int direction)
        {
            // newIndex is not clamped here. The Pre and Next buttons are hidden at the ends of the
            // list, and UpdateTankState ignores an index outside it.
            int newIndex = currentIndex + direction;
            updateButtonStatus(newIndex);

            currentIndex = newIndex;
            UpdateTankState();

            playSoundEffect("sound-ui-opera");
        }


        /// <summary>
        /// Shows both arrows, then hides Pre at the first tank and Next at the last. For example,
        /// with 3 tanks, index 2 hides only Next, and with a single tank both are hidden.
        /// </summary>
        public void updateButtonStatus(int index)
        {
            btnPre.gameObject.SetActive(true);
            btnNext.gameObject.SetActive(true);

            if (index <= 0)
            {
                index = 0;
                btnPre.gameObject.SetActive(false);
            }

            if (index >= tankDatas.Count - 1)
            {
                index = tankDatas.Count - 1;
                btnNext.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 更新属性信息
        /// </summary>
        public void updateInfo()
        {
            // Bars are resized only after Start has computed the maxima; before that they keep
            // their current scale.
            if (maxLife > 0 && maxMoveSpeed > 0 && maxShootSpeed > 0)
            {

                currentTank = tankDatas[currentIndex];
                // Each bar is stretched on x to the tank's share of the maximum; for example,
                // Power 30 with maxPower 60 gives a scale of 0.5.
                lifeInfo.transform.localScale = new Vector3((float)(currentTank.Life) / (float)maxLife, 1, 1);
                powerInfo.transform.localScale = new Vector3((float)(currentTank.Power) / (float)maxPower, 1, 1);
                moveSpeedInfo.transform.localScale = new Vector3((float)(currentTank.MoveSpeed) / (float)maxMoveSpeed, 1, 1);
                shootSpeedInfo.transform.localScale = new Vector3((float)(currentTank.ShootSpeed) / (float)maxShootSpeed, 1, 1);
            }

        }



        public void UpdateTankState()
        {
            if (currentIndex < 0 || currentIndex >= tankDatas.Count)
            {
                return;
            }


            currentTank = tankDatas[currentIndex];

            // 实例化预览坦克
            GameObject newTankPrefab = (GameObject)Resources.Load(currentTank.DisplayPrefabs);
            // TankRotator replaces the shown model with this prefab and returns the new object.
            // Later color and decoration calls act on that object.
            this.tankDisplayObj = TankRotator.s_Instance.ChangeTankModel(newTankPrefab);


            TankTitle.text = currentTank.Title;
            TankDescription.text = currentTank.Description;

            updateInfo();


            #region 按钮状态
            // Lock state, saved color and saved decoration all come from the user's record for
            // this tank. First throws if the user has no such record.
            UserHeroData tankData = GlobalManager.getUserData().Heros.First(h => h.ID == currentTank.ID);
            this.isTankUnlocked = tankData.IsUnLocked;

            // A locked tank shows the lock mask and its cost on the select button, and hides the
            // decoration button.
            if (!tankData.IsUnLocked)
            {
                int cost = currentTank.Cost;
                lockMask.SetActive(true);
                btnDecoration.gameObject.SetActive(false);

                costInSelectButton.SetActive(true);
                costInSelectButton.GetComponentInChildren<Text>().text = cost.ToString();
                textInSelectButton.SetActive(false);
            }
            else
            {
                lockMask.SetActive(false);
                btnDecoration.gameObject.SetActive(true);
                costInSelectButton.SetActive(false);
                textInSelectButton.SetActive(true);
            }


            TankDisplay display = tankDisplayObj.GetComponent<TankDisplay>();
            // Only saved ids above 0 are applied. Otherwise the newly loaded model keeps its own
            // look, and originColorId keeps its previous value.
            if (tankData.CurrentColorID > 0)
            {
                var cData = this.colorDatas.First(c => c.ID == tankData.CurrentColorID);
                Color color = ColorUtils.hexToColor(cData.Color);
                display.SetTankColor(color);
                this.originColorId = tankData.CurrentColorID;
            }

            if (tankData.CurrentDecorationID > 0)
            {
                var decoraionData = this.decorationDatas.First(d => d.ID == tankData.CurrentDecorationID);
                display.SetTankDecoration(decoraionData);
            }

            // The tank's ability ids are inner-joined to category rows by ID, then to every
            // ability row in each category, and grouped by category Title. Example: Abilitys [3],
            // category 3 titled Shield, ability rows A and B in category 3 gives one entry,
            // Shield, with descriptions [A, B]. Ids that have no category row are dropped.
            var result = currentTank.Abilitys
                         .Join(abilityCategoryDatas, id => id, a => a.ID, (id, a) => a)
                         .Join(abilityDatas, s => s.ID, a => a.AbilityCategoryID, (s, a) => new
                         {
                             s.ID,
                             s.Title,
                             CateId = a.AbilityCategoryID,
                             Description = a.Description,
                             s.PicName
                         })
                         .GroupBy(s => s.Title, s=>s)
                         .Select(g => {
                             // Categories that share a Title merge into one entry, and that
                             // entry's picture comes from the first row in the group.
                             var skDesc = new SkillDescData();
                             skDesc.Title = g.Key;

                             skDesc.Desc = g.Select(t => t.Description).ToList();
                             skDesc.PicName = g.First().PicName;
                             return skDesc;
                         });

            var descries = result.ToList();

            skillPanel.setData(descries);
            #endregion
        }

        /// <summary>
        /// 选择坦克类型
        /// </summary>
        public void SelectTankBattle()
        {
            if (isTankUnlocked)
            {
                UserData user = GlobalManager.getUserData();
                // Clears IsBattle on every hero before setting it on the current one, so at most
                // one hero is flagged.
                user.Heros.ForEach((a) => { a.IsBattle = false; });
                UserHeroData hero = user.Heros.FirstOrDefault(a => a.ID == currentTank.ID);
                if (hero != null)
                    hero.IsBattle = true;
                GlobalManager.saveUserData(user);
                closeSelf();
            }
            else
            {
                // Buying requires confirmation. The panel stays open afterwards, so the player
                // must press select again to send the tank into battle.
                ShowConifrmPanel(GameData.getText("129"), () =>
                {
                    UserData user = GlobalManager.getUserData();

                    // If the player does not have enough gold, a tip is shown and nothing changes.
                    if (user.Gold < currentTank.Cost)
                    {
                        TipsManager.Show(GameData.getText("60"));
                        return;
                    }

                    // Gold is deducted through GlobalManager.AddGold before the unlock flag is set
                    // and the user data is saved.
                    GlobalManager.AddGold(-currentTank.Cost);
                    user.Heros.First(h => h.ID == currentTank.ID).IsUnLocked = true;
                    GlobalManager.saveUserData(user);
                    isTankUnlocked = true;
                    // These toggles match the unlocked branch of UpdateTankState, so the screen
                    // updates without reloading the model.
                    lockMask.SetActive(false);
                    btnDecoration.gameObject.SetActive(true);
                    costInSelectButton.SetActive(false);
                    textInSelectButton.SetActive(true);
                }, () => { }, true);
            }
        }


        public void showDecorationSelectPanel()
        {
            // The saved decoration is stored so that the onCanceled handler wired in Start can
            // restore it.
            var originDecorationId = GlobalManager.getUserData().Heros.FirstOrDefault(a => a.ID == currentTank.ID).CurrentDecorationID;
            this.originDecorationId = originDecorationId;
            this.decorationSelectPanel.showPanel(this.tankDisplayObj, originDecorationId);
        }



        private void closeSelf()
        {
            // Hides the panel without animation, then notifies the owner through onClose.
            gameObject.GetComponent<UIPanelBase>().Hide(false);
            if (this.onClose != null)
            {
                this.onClose();
            }
        }

        public void hideFactoryPanel()
        {
            this.closeSelf();
        }

        /// <summary>
        /// Set by the owner; it is invoked after the panel hides, on both the select path and
        /// hideFactoryPanel.
        /// </summary>
        public System.Action onClose;


        public SkillPanel skillPanel;


        /// <summary>
        /// 保存选中的皮肤装饰器
        /// </summary>
        /// <param name="colorId">颜色ID,0表示重置为默认颜色</param>
        /// <param name="decorationId">装饰器ID,小于0表示重置为默认值</param>
        private void saveSelectedSkinData(int colorId, int decorationId = -2)
        {
            // Re-reads the current tank so that the save targets the tank on display.
            currentTank = tankDatas[currentIndex];
            UserData user = GlobalManager.getUserData();
            var hero = user.Heros.FirstOrDefault(a => a.ID == currentTank.ID);
            // Example: (5, -2) writes only color 5, while (-1, 0) writes only decoration 0.
            if (colorId > 0)
                hero.CurrentColorID = colorId;
            if (decorationId >= -1)
                hero.CurrentDecorationID = decorationId;
            GlobalManager.saveUserData(user);
        }

    }



}
