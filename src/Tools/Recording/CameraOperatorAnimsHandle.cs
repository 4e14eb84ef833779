/*
 * Unity MonoBehaviour whose single public method, CutTrigger, has an empty body and performs no
 * work.
 */
using Cinemachine;
using DG.Tweening;
using Rendania.Model;
using Rendania.Model.Orders;
using Rendania.Services;
using Rendania.View;
using UnityEngine;

namespace Rendania.Tools.Recording
{
	public class CameraOperatorAnimsHandle : MonoBehaviour
	{
		public void CutTrigger() { }
	}
}
