/*
 * Shows skill descriptions chosen by pressing skill toggles. setData stores the descriptions and
 * loads each icon. Pressing a toggle slides the info panel in from x 1192 to x -12 and shows that
 * toggle's entry; releasing slides it back out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillDescData
{
    public string Title;

    public List<string> Desc;

    public string PicName;
}

public class SkillPanel : MonoBehaviour
{

    public Text TitleText;

    public Text DescText;

    public List<SkillSelectToggle> skillToggles;

    private List<SkillDescData> _data;

    public List<Image> icons;

    private int index = 0;

    public GameObject infoPanel;

    // Use this for initialization
    void Start()
    {
        foreach (SkillSelectToggle toggle in skillToggles)
        {
            toggle.onSelected = (int Tag) =>
            {
                AnimSystem.UguiMove(infoPanel, new Vector3(1192, 81), new Vector3(-12, 81), 0.5f, 0, InterpType.OutQuart);
                index = Tag;
                updateText();
            };
            toggle.onRelease = () =>
            {
                AnimSystem.UguiMove(infoPanel, new Vector3(-12, 81), new Vector3(1192, 81), 0.5f, 0, InterpType.OutQuart);
            };
        }
    }

    public void setData(List<SkillDescData> data)
    {
        _data = data;

        // icons needs at least as many entries as data.
        for (int i = 0; i < data.Count; i++)
        {
            this.icons[i].sprite = Resources.Load<Sprite>(data[i].PicName);
        }
        updateText();
    }

    /// <summary>
    /// Requires setData to have run first and index to lie within _data. Each Desc line gets a
    /// level label counting up from 1, so two lines give [Lv1] and then [Lv2], each followed by a
    /// blank line.
    /// </summary>
    public void updateText()
    {
        this.TitleText.text = _data[index].Title;

        string txt = string.Empty;
        int lv = 1;
        foreach (string item in _data[index].Desc)
        {
            txt += string.Format("<b><color=green>[Lv{0}]</color></b> {1} \r\n\r\n", lv, item);
            lv++;
        }

        this.DescText.text = txt;
    }

}
