/*
 * Keeps a tank's health and shows it as the fill ratio of the bar over the tank and, for the
 * locally owned player tank, of the HUD health bar. The first value assigned while
 * m_StartingHealth is 0 becomes the maximum, and later values are shown relative to it: setting
 * 200 and then 50 gives fills of 1 and then 0.25.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace BelvoTix
{
    public class TankHealth : MonoBehaviour
    {
        private Image uiFillImage;
        public Image fillImage;

        public bool isPlayer;

        [NonSerialized]
        public float m_StartingHealth;
        private float m_CurrentHealth;

        public float CurrentHealth
        {
            get
            {
                return m_CurrentHealth;
            }
            set
            {
                if (m_StartingHealth == 0)
                {
                    m_StartingHealth = value;
                }
                m_CurrentHealth = value;

                // The HUD bar belongs to the local player, so it is updated only when this player
                // tank's RangerView reports isMine.
                if (isPlayer && uiFillImage && GetComponent<RangerNet.RangerView>().isMine)
                {
                    uiFillImage.fillAmount = m_CurrentHealth / m_StartingHealth;
                }

                fillImage.fillAmount = m_CurrentHealth / m_StartingHealth;
            }
        }

        private void Awake()
        {
            if (isPlayer)
            {

                if (GameObject.Find("HealthDisplay/Fill Area/HealthFill"))
                {
                    uiFillImage = GameObject.Find("HealthDisplay/Fill Area/HealthFill").GetComponent<Image>();
                    uiFillImage.fillAmount = 1;
                }
            }


            fillImage.GetComponent<Image>().fillAmount = 1f;

        }
        // Update is called once per frame
        void Update()
        {

        }
    }

}
