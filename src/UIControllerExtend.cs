/*
 * Holds references to extra UI panels. Only the expression panel has an opener, which shows it
 * through its UIPanelBase component.
 */
using UnityEngine;
using BelvoTix;

public class UIControllerExtend : MonoBehaviour
{
    public GameObject baseAbilityPanel;
    public GameObject abiltyPanel;
    public GameObject expressionPanel;
    public GameObject restorePanel;

    void Start()
    {

    }

    void Update()
    {

    }

    public void ShowExpressionPanel()
    {
        expressionPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
    }
}
