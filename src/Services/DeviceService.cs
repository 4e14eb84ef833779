/*
 * Reports a narrow screen when width divided by height falls below a fixed ratio.
 */
using UnityEngine;

namespace Rendania.Services
{
	public class DeviceService : Service, IDeviceService
	{
		#region Interface

		public bool IsNarrowScreen() => Screen.width / (float)Screen.height < 1.6842105f;

		#endregion
	}
}
