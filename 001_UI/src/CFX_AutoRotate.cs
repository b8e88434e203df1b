public class CFX_AutoRotate : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Axis and speed that the transform will autorotate
	/// </summary>
	public UnityEngine.Vector3 rotation;
	public UnityEngine.Space space = UnityEngine.Space.Self;
		
	private void Update() {
		transform.Rotate(rotation * UnityEngine.Time.deltaTime, space);
	}
}
