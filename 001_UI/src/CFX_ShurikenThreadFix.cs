using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Disables attached particle systems for a frame, then reenables them.
/// This fixes an issue with threaded rendering
/// when instantiating a ParticleSystem with mesh renderer on a thread. 
/// </summary>
public class CFX_ShurikenThreadFix : MonoBehaviour {
	private ParticleSystem[] systems;

	void OnEnable() {
		// Children are cached here and reused when the wait finishes, so systems added in between
		// are not touched.
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in systems) {
			// Emission stays off for exactly one frame. The coroutine turns it back on and
			// restarts each system with Play.
			ps.enableEmission = false;
		}	
		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame() {
		yield return null;
		foreach (ParticleSystem ps in systems) {
			ps.enableEmission = true;
			ps.Play();
		}
	}
}
