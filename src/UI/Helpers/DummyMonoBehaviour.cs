namespace CardCreator.UI.Helpers {
	using UnityEngine;


	/// <summary>
	/// Simple component to actually keep game object's state between scene loads
	/// Without a component, unity ignores the object's active state when loading a
	/// new scene.
	/// </summary>
	public class DummyMonoBehaviour:MonoBehaviour {
	}
}
