/*
 * Adds scroll support to a drag sender: a scroll event is passed up from the vertical target's
 * hierarchy to the first scroll handler it finds.
 */
namespace CardCreator.UI.Helpers {
	using MaterialUI;
	using UnityEngine.EventSystems;


	public class AnyScrollEventSender : DragEventSender, IScrollHandler {
		#region IScrollHandler implementation

		public void OnScroll(PointerEventData eventData) {
			if (verticalTargetObject != null) {
				ExecuteEvents.ExecuteHierarchy(verticalTargetObject,eventData,ExecuteEvents.scrollHandler);
			}
		}

		#endregion
	}
}
