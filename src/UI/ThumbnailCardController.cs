/*
 * Builds a static, non-interactive copy of one card side so it can be rendered to a thumbnail.
 * Initialize looks up the card's format, shows the requested side, rebuilds layers from the card
 * data and sizes the layout element. It then applies split spacing and swaps graphics to the
 * export material. It returns a promise that resolves once every enabled panel on that side has
 * finished loading its content. The inherited hooks for initial data, events and half-flip are
 * left empty.
 */
using Atto;
using CardCreator.Helpers;
using CardCreator.Logic;
using CardCreator.Models;
using RSG;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{
	public class ThumbnailCardController: CardController<
		ThumbnailLayerController,
		ThumbnailPanelController,
		CardLayer,
		CardPanel>
	{
		//PRIVATE VARIABLES
		[Header("Thumbnail Prefabs")]
		[SerializeField] private Material exportUIMaterial = null;
		[SerializeField] private ThumbnailLayerController layerControllerPrefab = null;

		private ProjectManager projectManager;
		private CardFormat format;

		//PUBLIC METHODS
		public IPromise Initialize(CardInfo card, CardSide side, Vector2 cardSize)
		{
			Promise promise = new Promise();

			// Needs a format whose Id matches card.FormatId; List.Find returns null when none
			// matches, and the spacing pass later dereferences format.
			format = projectManager.Formats.Find(x => x.Id == card.FormatId);
			DisplayCardSide(side);
			BuildNewCard(card, side, cardSize);
			OverrideGraphicsMaterial(exportUIMaterial);
			WaitForContentLoaded(promise, side);
			
			return promise;
		}

		//METHOD OVERRIDES
		protected override void LoadAwakeData()
		{
			projectManager = Core.Get<ProjectManager>();
		}
		protected override void LoadInitialData() {}
		protected override void SubscribeEvents() {}
		protected override ThumbnailLayerController GetLayerControllerPrefab()
		{
			return layerControllerPrefab;
		}
		protected override void OnHalfFlipReachedInherited() {}

		//PRIVATE METHODS
		private void BuildNewCard(CardInfo card, CardSide side, Vector2 cardSize)
		{
			// The current card is recycled before the new layers are added, one per card layer in
			// index order.
			RecycleCurrentCard();

			RectTransform sideContainer = GetSideContainer(side);
			List<ThumbnailLayerController> layers = GetLayersList(side);
			List<CardLayer> cardLayers = card.GetLayers(side);
			for (int i = 0; i < cardLayers.Count; i++)
			{
				AddLayer(sideContainer, layers, cardLayers[i], i);
			}

			LayoutSettings layoutSettings = format.LayoutSettings;
			ResizePreview(cardSize);
			RefreshPadding();
			RefreshSplitSpacing();
		}
		private void ResizePreview(Vector2 cardSize)
		{
			// A canvas layout pass is forced only when the preferred size actually changes, so
			// repeated thumbnails of the same size skip it.
			var layoutSizeChanged = 
				layoutElement.preferredWidth != cardSize.x ||
				layoutElement.preferredHeight != cardSize.y;

			layoutElement.preferredWidth = cardSize.x;
			layoutElement.preferredHeight = cardSize.y;

			if (layoutSizeChanged)
				Canvas.ForceUpdateCanvases();
		}
		private void WaitForContentLoaded(Promise promise, CardSide side)
		{
			var loadingPanels = new List<PanelContentController>();
			UnityAction<PanelContentController> checkForLoadComplete = null;
			// Declared null first so the handler can unsubscribe itself. Each controller that
			// finishes loading leaves the pending list, and the promise resolves when the list is
			// empty.
			checkForLoadComplete = (controller) =>
			{
				controller.OnContentLoaded.RemoveListener(checkForLoadComplete);
				loadingPanels.Remove(controller);
				if (loadingPanels.Count <= 0)
					promise.Resolve();
			};

			// Only enabled panels whose content is not loaded yet are waited on; the front and
			// back branches differ only in which layer list they scan.
			if (side == CardSide.Front)
			{
				for (int i = 0; i < frontLayers.Count; i++)
				{
					var panels = frontLayers[i].Panels;
					for (int j = 0; j < panels.Count; j++)
					{
						if (panels[j].Panel.IsEnabled && !panels[j].ContentController.ContentIsLoaded)
						{
							loadingPanels.Add(panels[j].ContentController);
							panels[j].ContentController.OnContentLoaded.AddListener(checkForLoadComplete);
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < backLayers.Count; i++)
				{
					var panels = backLayers[i].Panels;
					for (int j = 0; j < panels.Count; j++)
					{
						if (panels[j].Panel.IsEnabled && !panels[j].ContentController.ContentIsLoaded)
						{
							loadingPanels.Add(panels[j].ContentController);
							panels[j].ContentController.OnContentLoaded.AddListener(checkForLoadComplete);
						}
					}
				}
			}

			// With nothing pending, for example when all content has already loaded, the promise
			// resolves at once.
			if (loadingPanels.Count <= 0)
				promise.Resolve();
		}
		private void RefreshSplitSpacing()
		{
			RefreshLayerListSplitSpacing(frontLayers);
			RefreshLayerListSplitSpacing(backLayers);
		}
		private void RefreshLayerListSplitSpacing(List<ThumbnailLayerController> layerList)
		{
			for (int i = 0; i < layerList.Count; i++)
			{
				// Half of the converted layer spacing goes on each inner edge, so two neighbouring
				// panels end up separated by the full spacing.
				FormatLayer layerFormat = format.GetLayer(layerList[i].Layer.FormatLayerId);
				float halfSpacing = GetAbsoluteValue(layerFormat.Spacing) / 2f;

				for (int j = 0; j < layerList[i].Panels.Count; j++)
				{
					FormatPanel panelFormat = projectManager.FindFormatPanel(x => x.Id == layerList[i].Panels[j].Panel.FormatPanelId);
					// Only panels whose render anchors are both the (-1,-1) marker, which the
					// panel controller resolves to split-mode anchors, are inset. Edges on the
					// card border (min anchor 0 or max anchor 1) get no inset. Example: spacing 10
					// and anchors (0,0.5)-(0.5,1) give offsetMin (0,5) and offsetMax (-5,0).
					if (panelFormat.AnchorMinRender == -Vector2.one && panelFormat.AnchorMaxRender == -Vector2.one)
					{
						Vector2 currentMin = layerList[i].Panels[j].GetAnchorMin();
						Vector2 currentMax = layerList[i].Panels[j].GetAnchorMax();
						Vector2 newOffsetMin = new Vector2(
							(currentMin.x == 0f) ? 0f : halfSpacing,
							(currentMin.y == 0f) ? 0f : halfSpacing);
						Vector2 newOffsetMax = new Vector2(
							(currentMax.x == 1f) ? 0f : -halfSpacing,
							(currentMax.y == 1f) ? 0f : -halfSpacing);

						RectTransform panelTransform = layerList[i].Panels[j].transform as RectTransform;
						panelTransform.offsetMin = newOffsetMin;
						panelTransform.offsetMax = newOffsetMax;
					}
				}
			}
		}
		private void OverrideGraphicsMaterial(Material material)
		{
			Graphic[] graphicChildren = transform.GetComponentsInChildren<Graphic>();
			for (int i = 0; i < graphicChildren.Length; i++)
			{
				// Graphics that share a GameObject with a Mask keep their material; every other
				// graphic found under this card gets the export material.
				bool hasMask = graphicChildren[i].gameObject.GetComponent<Mask>() != null;
				if (!hasMask)
				{
					graphicChildren[i].material = material;
				}
			}
		}
	}
}
