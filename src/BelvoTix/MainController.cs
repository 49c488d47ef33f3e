/*
 * Spawns the player's battle tank in a scene with no game mode and drives it from the on-screen
 * joystick. Start clears the mode and the offline flag, then SpawPlayer builds the tank from the
 * user's hero marked IsBattle. It switches off the tank's network transform view, hides its health
 * bar and flag, and points the camera rig at it. Each frame Update moves the tank from the input
 * axes, or stops its audio while the stick is idle.
 */
using CnControls;
using BelvoTix;
using RangerNet;
using UnityEngine;
using System.Linq;
namespace BelvoTix
{
    public class MainController : MonoBehaviour
    {
        public GameObject character;

        void Start()
        {
            GlobalManager.modeCategory = ModeCategory.None;
            RangerNetwork.OffLine = false;
            SpawPlayer();
        }

        public void SpawPlayer()
        {
            // Any previous tank is destroyed first, so repeated calls leave only one character in
            // the scene.
            if (character != null)
            {
                Object.Destroy(character);
            }
            UserData userData = GlobalManager.getUserData();
            // Expects at least one hero with IsBattle set; its ID selects the TankData row whose
            // Prefabs path is loaded from Resources.
            UserHeroData userHero = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            TankData tankData = GameData.getSingleData<TankData>(userHero.ID);
            var pre = Resources.Load<GameObject>(tankData.Prefabs);
            var tankObj = GameObject.Instantiate(pre);
            // The transform view is disabled so this local tank is moved only by the input in
            // playerControl.
            tankObj.GetComponent<RangerTransformView>().enabled = false;
            character = tankObj;
            Tank tank = character.GetComponent<Tank>();
            tank.setData(tankData, 1f);
            tank.MoveSpeed = 350;
            tank.uiCanvas.transform.Find("Health").gameObject.SetActive(false);
            CameraFollow cameraFollow = GameObject.Find("CameraRig").GetComponent<CameraFollow>();
            if (cameraFollow != null)
            {
                cameraFollow.m_TankToFollowTransform = character.transform;
            }
            tank.nicName.text = RangerNetwork.playerName;
            tank.flagImage.gameObject.SetActive(false);
        }


        void Update()
        {
            playerControl();
        }

        public void playerControl()
        {
            if (character)
            {
                var dir = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));

                Tank player = character.GetComponent<Tank>();
                // A dead zone: a squared magnitude of 0.001 means any stick deflection below about
                // 0.032 counts as no input.
                if (dir.sqrMagnitude > 0.001f)
                {
                    player.SenstiveMove(dir);
                }
                else
                {
                    if (player != null && player.audioSource != null)
                    {
                        player.audioSource.Stop();
                    }
                }
            }
        }
    }
}
