/// <summary>
/// Destroys the gameobject if it has no more children. Used when not autodesctructing the particle system.
/// </summary>
public class CFX_AutodestructWhenNoChildren : UnityEngine.MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		// Checked every frame, so the parent goes away in the frame after its last child is
		// removed.
		if (transform.childCount == 0) {
			Destroy (gameObject);
		}
	}
}
