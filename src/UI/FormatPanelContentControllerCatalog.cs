/*
 * Asset listing the content-controller prefabs, looked up by panel type.
 */
using CardCreator.Models;
using CardCreator.UnityEvents;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
	[CreateAssetMenu(menuName = "CardCreator/Catalogs/FormatPanelContentController", fileName = "FormatPanelContentController Catalog", order = 1000)]
	public class FormatPanelContentControllerCatalog : ScriptableObject
	{
		[SerializeField]
		private List<FormatPanelContentController> controllerList;

		public FormatPanelContentController GetContentControllerPrefab(PanelType panelType)
		{
			// Returns the first prefab in list order whose type matches, or null when none does.
			return controllerList.Find(x => x.PanelType == panelType);
		}
	}
}
