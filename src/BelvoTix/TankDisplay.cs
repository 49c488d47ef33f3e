/*
 * Colours and decorates a preview tank model. SetTankColor gives both renderer materials one
 * colour. SetTankDecoration removes the current decoration, loads the prefab named in the data and
 * places it at the decoration point chosen by its Category, with the same parent as that point.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 坦克预览模型：颜色与装饰，同Tank.SetSkin/SetDecoration
    /// </summary>
    public class TankDisplay : MonoBehaviour
    {
        public GameObject turrentMat;
        public GameObject bodyMat;
        public GameObject[] decorationPoints;
        public GameObject m_AttachedDecoration;

        public void SetTankColor(Color color)
        {
            turrentMat.GetComponent<Renderer>().material.color = color;
            bodyMat.GetComponent<Renderer>().material.color = color;
        }

        public void SetTankDecoration(DecorationData decorationData)
        {
            DetachTankDecoration();
            // Category indexes decorationPoints, so it must be within the array's bounds.
            var decorationPoint = decorationPoints[decorationData.Category];
            var go = Instantiate(Resources.Load<GameObject>(decorationData.Prefabs), decorationPoint.transform.parent);
            go.transform.position = decorationPoint.transform.position;
            go.transform.rotation = decorationPoint.transform.rotation;
            m_AttachedDecoration = go;
        }

        public void DetachTankDecoration()
        {
            // Unity's bool test is false for null and destroyed objects, so with nothing attached
            // this does nothing.
            if (m_AttachedDecoration)
            {
                Destroy(m_AttachedDecoration);
            }
        }
    }
}
