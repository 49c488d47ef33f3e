/*
 * Counts whole seconds: the master client broadcasts a tick each second over RPC, and every client
 * then increments its own counter and copies it into the Controller's timeCache.
 */
using UnityEngine;
using RangerNet;

namespace BelvoTix
{
		/// <summary>
		/// 用于计时，统一化时间源
		/// </summary>
		public class TimeManager : RangerMonoBehaviour
		{
				private ControllerBase cb;

				private int timeUp;

				void Awake ()
				{

						cb = GameObject.Find ("Controller").GetComponent<ControllerBase> ();

				}

				void Start ()
				{
						InvokeRepeating ("TimeUp", 0, 1);
				}

				void TimeUp ()
				{
						if (RangerNetwork.IsMasterClient) {

								rangerView.RPC ("TimeUpRPC", CustomTarget.All, new object[0]);

								// When offline, the tick is also applied directly here.
								if (RangerNetwork.OffLine) {
										TimeUpRPC ();
								}
						}
				}

				[RunRPC]
				public void TimeUpRPC ()
				{
						timeUp++;

						cb.timeCache = timeUp;
				}
		}
}
