using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Auto-destroy the particle system when it is no longer alive, and the script is attached to the object running the particle system.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
	public bool OnlyDeactivate;

	void OnEnable() {
		// Runs on every enable rather than once, so an object that was only deactivated starts
		// checking again when it is reused.
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive () {
		// Polls every half second rather than every frame. IsAlive(true) also counts child
		// systems, so the object stays until every nested emitter has finished.
		ParticleSystem ps = GetComponent<ParticleSystem>();
		
		while(ps!= null) {
			yield return new WaitForSeconds(0.5f);			
			
			if(!ps.IsAlive(true)) {
                // Deactivating keeps the object for reuse, while destroying it removes it for
                // good.
                if (OnlyDeactivate)
                    gameObject.SetActive(false);
                else
                    Destroy(gameObject);

				break;
			}
		}
	}
}
