/*
 * Flags enum: Custom and UltraLow are both 0, and High, Medium, Low and Rec take bits 1, 2, 4 and
 * 8.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;


namespace Rendania.Model.Options
{
	[Flags]
	public enum GraphicsLevel
	{
		Custom = 0,
		UltraLow = Custom,
		High = 1 << 0,
		Medium = 1 << 1,
		Low = 1 << 2,
		Rec = 1 << 3
	}
}
