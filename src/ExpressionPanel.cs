/*
 * Builds the emote picker: loads every sprite from the Default Sprite Asset sheet and creates one
 * item for each name in expressions, in list order.
 */
using System.Linq;
using UnityEngine;

public class ExpressionPanel : MonoBehaviour
{
    public GameObject expressionItemPrefabs;
    public GameObject content;

    [System.NonSerialized]
    public string[] expressions = new string[]
    {
            "Default Sprite Asset_0" ,
            "Default Sprite Asset_4",
            "Default Sprite Asset_5",
            "Default Sprite Asset_6",
            "Default Sprite Asset_7",
            "Default Sprite Asset_8",
            "Default Sprite Asset_14",
            "Default Sprite Asset_15",
    };

    // Use this for initialization
    void Start()
    {
        // This local array shadows the field, so the field's names are read through this.
        Sprite[] expressions = Resources.LoadAll<Sprite>("Graphics/UI/Default Sprite Asset");
        foreach (string item in this.expressions)
        {
            GameObject go = Instantiate(expressionItemPrefabs, content.transform);
            // FirstOrDefault returns null for a name missing from the sheet, which leaves that
            // item without a sprite.
            go.GetComponent<UnityEngine.UI.Image>().sprite = expressions.FirstOrDefault(a => a.name == item);
        }
    }
}
