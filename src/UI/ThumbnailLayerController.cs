using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;

namespace CardCreator.UI
{
	//This extended class has a strange name because the other LayerController class is named
	//CardLayerController and here I need a class to distinguish between the in-game preview cards
	//and static thumbnail cards. Cheers.
	public class ThumbnailLayerController : LayerController<
		ThumbnailPanelController,
		CardLayer,
		CardPanel>
	{
		//Private variables
		[Header("Prefabs")]
		[SerializeField] private ThumbnailPanelController panelControllerPrefab = null;

		private FormatLayer formatLayer;

		/// <summary>
		/// Padding comes from the format layer found in LoadInitialData, so it is valid only after
		/// that has run.
		/// </summary>
		public override float GetRelativePadding() { return formatLayer.Padding; }

		protected override void LoadAwakeData() {}

		protected override void LoadInitialData()
		{
			ProjectManager projectManager = Core.Get<ProjectManager>();
			// Only leaf panels that are enabled in both the format and the card, with a defined
			// panel type, get a controller.
			formatLayer = projectManager.FindFormatLayer(x => x.Id == layer.FormatLayerId);

			for (int j = 0; j < layer.Panels.Count; j++)
			{
				FormatPanel formatPanel = formatLayer.FindPanel(layer.Panels[j].FormatPanelId);
				if (formatPanel.IsLeaf && 
					formatPanel.IsEnabled && 
					layer.Panels[j].IsEnabled &&
					formatPanel.PanelContentFormat.PanelType != PanelType.None)
					AddPanel(layer.Panels[j]);
			}
		}

		protected override int GetIndexOf(CardPanel panel)
		{
			return panels.FindIndex(x => x.Panel == panel);
		}

		protected override ThumbnailPanelController GetPanelControllerPrefab()
		{
			return panelControllerPrefab;
		}
	}
}
