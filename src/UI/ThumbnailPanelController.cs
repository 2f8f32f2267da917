/*
 * Panel controller for thumbnail cards. It builds a panel's content from the catalog prefab for
 * its panel type, fits the content and material to their containers, and ignores all pointer input
 * and selection. Format data comes from the format panel matching the card panel's FormatPanelId,
 * looked up in SetPanel. That format data drives visibility, material and render anchors.
 */
using Atto;
using CardCreator.Events;
using CardCreator.Helpers;
using CardCreator.Logic;
using CardCreator.Models;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI
{
	public class ThumbnailPanelController: PanelController<CardPanel>
	{
		public PanelContentController ContentController { get { return contentController; } }

		//PRIVATE VARIABLES
		[Header("Catalog Prefab")]
		[SerializeField] private PanelContentControllerCatalog panelCatalog = null;

		private FormatPanel formatPanel;
		
		private PanelContentController contentController;

		//CLASS OVERRIDES
		public override void Initialize(CardPanel panel)
		{
			base.Initialize(panel);

			// Must run before the lines below, which read formatPanel.
			SetPanel(panel);

			// Content is rebuilt on every Initialize from the prefab registered for the panel's
			// type.
			contentContainer.ClearChildren();
			PanelContentController prefab = panelCatalog.GetContentControllerPrefab(panel.PanelContent.PanelType);
			contentController = Instantiate(prefab, contentContainer);
			// Image change animations are switched off for every ImageController in the new
			// content.
			SetupImageControllers(contentController.transform);

			RectTransform rtransformContent = contentController.transform as RectTransform;
			rtransformContent.localPosition = Vector3.zero;
			rtransformContent.localScale = Vector3.one;
			rtransformContent.anchoredPosition = Vector3.zero;
			// A zero size delta makes the content rect match its anchors; the material rect below
			// is reset the same way.
			rtransformContent.sizeDelta = Vector3.zero;

			RectTransform rtransformMaterial = panelMaterialController.transform as RectTransform;
			rtransformMaterial.localPosition = Vector3.zero;
			rtransformMaterial.localScale = Vector3.one;
			rtransformMaterial.anchoredPosition = Vector3.zero;
			rtransformMaterial.sizeDelta = Vector3.zero;

			//issue: UI content will have render dependencies if refreshed without script like this (e.g. not 3D)
			contentController.Initialize(this, panel, formatPanel, panel.PanelContent, formatPanel.PanelContentFormat);
			RefreshContent();
			
			RefreshPanelMaterial(formatPanel.PanelMaterial);

			// Content visibility follows the format panel's enabled flag, with 0 passed as the
			// second argument.
			SetContentVisibility(formatPanel.IsEnabled, 0f);
		}

		public void RefreshContent()
		{
			contentController.Refresh(this, panel.PanelContent, formatPanel.PanelContentFormat);
		}

		protected override void LoadAwakeData() {}

		protected override void SetPanel(CardPanel panel)
		{
			ProjectManager projectManager = Core.Get<ProjectManager>();
			formatPanel = projectManager.FindFormatPanel(x => x.Id == panel.FormatPanelId);
		}

		protected override bool IsPanelVisible()
		{
			// A thumbnail shows a panel only when its format panel is an enabled leaf.
			return formatPanel.IsLeaf && formatPanel.IsEnabled;
		}

		/// <summary>
		/// Thumbnails take no pointer input and never select panels, so these hooks do nothing.
		/// </summary>
		protected override void ProcessOnPointerEnterEvent(PointerEventData eventData) {}
		protected override void ProcessMouseOverEvent(Vector3 mousePosition, Vector2 localPoint) {}
		protected override void ProcessOnPointerClickEvent(PointerEventData eventData) {}
		protected override void ProcessOnPointerExitEvent(PointerEventData eventData) {}
		protected override void SelectPanelInternal(bool value) {}

		public override Vector2 GetAnchorMax()
		{
			Vector2 anchorMax = formatPanel.AnchorMaxRender;
			// (-1,-1) marks an anchor with no render value; in that case the split-mode anchor is
			// computed from the format panel instead, and GetAnchorMin below does the same.
			if (anchorMax == -Vector2.one)
			{
				anchorMax = PanelTransformHelper.GetSplitModeAnchorMax(formatPanel);
			}
			return anchorMax;
		}

		public override Vector2 GetAnchorMin()
		{
			Vector2 anchorMin = formatPanel.AnchorMinRender;
			if (anchorMin == -Vector2.one)
			{
				anchorMin = PanelTransformHelper.GetSplitModeAnchorMin(formatPanel);
			}
			return anchorMin;
		}

		private void SetupImageControllers(Transform rootTransform)
		{
			ImageController[] controllers = rootTransform.GetComponentsInChildren<ImageController>();
			foreach (ImageController controller in controllers)
			{
				controller.AnimateImageChanges = false;
			}
		}
	}
}
