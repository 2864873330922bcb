/*
 * Enumerates two particle render modes, Billboard at 0 and StreachedBillboard at 1.
 */
using TMPro;
using UnityEngine;

namespace UiParticles {
	public enum UiParticleRenderMode {
		Billboard,
		StreachedBillboard
	}
}
