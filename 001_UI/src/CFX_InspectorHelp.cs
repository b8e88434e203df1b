using UnityEngine;

/// <summary>
/// Pops a help message in the inspector. Just for convenience
/// </summary>
public class CFX_InspectorHelp : MonoBehaviour {
	public bool Locked;
	public string Title;
	public string HelpText;
	public int MsgType;

	/// <summary>
	/// Right-click command in the inspector that clears Locked so the help fields can be edited
	/// again.
	/// </summary>
	[ContextMenu("Unlock editing")]
	void Unlock() {
		Locked = false;
	}
}
