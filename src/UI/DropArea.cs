using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI
{
	/// <summary>
	/// Draggable finds this by raycast and compares AreaId with its allowed ids.
	/// </summary>
	public class DropArea : MonoBehaviour, IDropHandler //Event handler required to recieve OnDrop
	{
		//Handling dropping items in groups/areas
		[SerializeField] 
		private string areaId;

		public string AreaId
		{
			get => areaId;
			set => areaId = value;
		}

		public void OnDrop(PointerEventData eventData)
		{
		}
	}
}
