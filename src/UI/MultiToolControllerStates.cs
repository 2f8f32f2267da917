/*
 * Implements the pointer-driven states of the multi tool controller; each overrides MultiToolState
 * handlers and switches state by passing a new state object to context.SetState. IdleState checks
 * whether the pointer is in the select zone or split zone of an enabled leaf panel, or over a
 * split handle, and hands off to SelectState, SplitState or SplitHandleIdleState. SelectState
 * selects panels or opens pickers, and SplitState previews a split and enqueues it.
 * SplitHandleIdleState records both panels' anchors when a left-button drag may start and passes
 * them to DragSplitHandleState. That state resizes the panels live and, on release, enqueues one
 * history command holding the final and recorded anchors.
 */
using System;
using UnityEngine;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using I2.Loc;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CardCreator.UI
{
	// dragging split handle state
	public class DragSplitHandleState : MultiToolState
	{
		/// <summary>
		/// Fetched once in the constructor; its FitToGrid flag is read again on every drag event,
		/// so each event snaps or not according to the flag at that moment.
		/// </summary>
		private FormatManager formatManager;

		// keep the original anchor values to handle the two options the undo buttons, the first one only undoes the split
		// handle dragging, the second one undoes both the split handle dragging and the split panel creation
		// (both are registered in the history queue)
		private Vector2 originalFirstAnchorMin;
		private Vector2 originalFirstAnchorMax;
		private Vector2 originalSecondAnchorMin;
		private Vector2 originalSecondAnchorMax;

		/// <summary>
		/// Receives the anchors that SplitHandleIdleState recorded before the drag. Every drag
		/// event below rewrites the panels' anchors, so the pre-drag values must come from outside
		/// and are kept unchanged for the end-of-drag command.
		/// </summary>
		public DragSplitHandleState(MultiToolController context, Vector2 originalFirstAnchorMin, Vector2 originalFirstAnchorMax, Vector2 originalSecondAnchorMin, Vector2 originalSecondAnchorMax) : base(context)
		{
			this.formatManager = Atto.Core.Get<FormatManager>();
			this.originalFirstAnchorMin = originalFirstAnchorMin;
			this.originalFirstAnchorMax = originalFirstAnchorMax;
			this.originalSecondAnchorMin = originalSecondAnchorMin;
			this.originalSecondAnchorMax = originalSecondAnchorMax;
		}

		public override void OnEnter()
		{
			base.OnEnter();
		}

		/// <summary>
		/// Called for each drag movement and applies the new split point directly through
		/// FormatManager, so intermediate positions leave no undo entries. With FitToGrid on, the
		/// grid controller first snaps the raw point relative to the handle's PanelsParent, and the
		/// horizontal flag picks the axis.
		/// </summary>
		public override void OnSplitHandleDrag(SplitHandleDragEvent eventData)
		{
			base.OnSplitHandleDrag(eventData);
			
			if(formatManager.FitToGrid)
			{
				var splitMode = eventData.SplitHandle.SplitMode;
				var firstPanelModel = eventData.SplitHandle.FirstPanel.Panel;
				var secondPanelModel = eventData.SplitHandle.SecondPanel.Panel;
				var panelsParent = eventData.SplitHandle.PanelsParent;
				float newSplitPoint = context.FormatCard.GridController.GetFitToGridValue(panelsParent, eventData.NewSplitPoint, splitMode == SplitMode.Horizontal);
				
				ResizeSplittedPanels(firstPanelModel, secondPanelModel, splitMode, newSplitPoint, false);
			}
			else
			{
				var splitMode = eventData.SplitHandle.SplitMode;
				var firstPanel = eventData.SplitHandle.FirstPanel.Panel;
				var secondPanel = eventData.SplitHandle.SecondPanel.Panel;
				
				ResizeSplittedPanels(firstPanel, secondPanel, splitMode, eventData.NewSplitPoint, false);
			}
		}

		/// <summary>
		/// Repeats the drag handler's snapping but with saveInHistory true, so only the final
		/// position becomes a history command.
		/// </summary>
		public override void OnSplitHandleEndDrag(SplitHandleEndDragEvent eventData)
		{
			base.OnSplitHandleEndDrag(eventData);

			if(formatManager.FitToGrid)
			{
				var splitMode = eventData.SplitHandle.SplitMode;
				var firstPanelModel = eventData.SplitHandle.FirstPanel.Panel;
				var secondPanelModel = eventData.SplitHandle.SecondPanel.Panel;
				var panelsParent = eventData.SplitHandle.PanelsParent;
				float newSplitPoint = context.FormatCard.GridController.GetFitToGridValue(panelsParent, eventData.NewSplitPoint, splitMode == SplitMode.Horizontal);
				
				ResizeSplittedPanels(firstPanelModel, secondPanelModel, splitMode, newSplitPoint, true);
			}
			else
			{
				var splitMode = eventData.SplitHandle.SplitMode;
				var firstPanel = eventData.SplitHandle.FirstPanel.Panel;
				var secondPanel = eventData.SplitHandle.SecondPanel.Panel;
				
				ResizeSplittedPanels(firstPanel, secondPanel, splitMode, eventData.NewSplitPoint, true);
			}

			// Hands back to the hover state, whose OnEnter sets the resize cursor and the handle
			// colours again for the current handle.
			context.SetState(new SplitHandleIdleState(context));
		}

		// resize the selected panel, if the panel has contents, it may block the resize
		private void ResizeSplittedPanels(FormatPanel firstPanel, FormatPanel secondPanel, SplitMode splitMode, float newSplitPoint, bool saveInHistory)
		{
			// Only the shared edge moves: a horizontal split sets y of the first panel's AnchorMax
			// and of the second panel's AnchorMin, while a vertical split sets x. For example,
			// horizontal with newSplitPoint 0.4, first AnchorMax (1, 0.5) and second AnchorMin (0,
			// 0.5) gives (1, 0.4) and (0, 0.4).
			var firstPanelNewAnchorMax = splitMode == SplitMode.Horizontal
				? new Vector2(firstPanel.AnchorMax.x, newSplitPoint)
				: new Vector2(newSplitPoint, firstPanel.AnchorMax.y);
				
			var secondPanelNewAnchorMin = splitMode == SplitMode.Horizontal
				? new Vector2(secondPanel.AnchorMin.x, newSplitPoint)
				: new Vector2(newSplitPoint, secondPanel.AnchorMin.y);

			// The command receives the new anchors plus the pre-drag ones. The first panel's
			// AnchorMin and the second panel's AnchorMax are passed unchanged, because the resize
			// only moves the shared edge.
			if(saveInHistory)
			{
				var ds = Atto.Core.Get<HistoryManager>();
				var resizeCmd = CommandCatalog.ResizeSplitPanels(firstPanel.Id,
					firstPanel.AnchorMin,
					firstPanelNewAnchorMax,
					secondPanel.Id,
					secondPanelNewAnchorMin,
					secondPanel.AnchorMax,
					originalFirstAnchorMin,
					originalFirstAnchorMax,
					originalSecondAnchorMin,
					originalSecondAnchorMax);

				ds.EnqueueAction(resizeCmd, false);
			}
			else
			{
				// Live update for drag frames, applied straight to the model so the panels follow
				// the pointer without adding history.
				formatManager.ResizeSplitPanels(
					firstPanel.Id,
					firstPanel.AnchorMin,
					firstPanelNewAnchorMax,
					secondPanel.Id,
					secondPanelNewAnchorMin,
					secondPanel.AnchorMax);
			}
		}
	}

	// idle state
	public class IdleState : MultiToolState
	{
		public IdleState(MultiToolController context) : base(context)
		{}

		/// <summary>
		/// Resets the cursor, then re-checks where the pointer already is, so returning to idle
		/// over a panel or handle moves on at once instead of waiting for the next pointer event.
		/// The panel test runs first, so an enabled leaf panel takes precedence over a split
		/// handle. A pointer in neither zone of the panel stays idle.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();
			Atto.Core.Get<CursorManager>().SetCursor(CursorType.Default);

			
			if( context.IsOverPanel && context.CurrentPanel != null && context.CurrentPanel.Panel.IsEnabled && context.CurrentPanel.Panel.IsLeaf )
			{
				var zone = GetPointerZone(context.CurrentPanel.transform, context.PointerPosition);

				if(zone == PointerZone.Select)
				{
					context.SetState(new SelectState(context));
				}
				else if(zone == PointerZone.Split)
				{
					context.SetState(new SplitState(context));
				}
				return;
			}
			else if( context.IsOverSplitHandle && context.CurrentSplitHandle != null)
			{
				context.SetState(new SplitHandleIdleState(context));
				return;
			}
		}

		/// <summary>
		/// Entering an enabled leaf panel goes straight to SelectState or SplitState according to
		/// the zone; disabled or non-leaf panels leave the tool idle.
		/// </summary>
		public override void OnPointerEnterPanel(PointerEnterFormatPanelEvent eventData)
		{
			base.OnPointerEnterPanel(eventData);
			var panelModel = eventData.PanelController.Panel;
			
			if( panelModel.IsEnabled && panelModel.IsLeaf)
			{
				var zone = GetPointerZone(eventData.PanelController.transform, eventData.PointerEventData.pressPosition);
				if(zone == PointerZone.Select)
				{
					context.SetState(new SelectState(context));
				}
				else if(zone == PointerZone.Split)
				{
					context.SetState(new SplitState(context));
				}
			}
		}

		/// <summary>
		/// Hover events keep re-testing the zone, so moving from a neutral area of a panel into a
		/// select or split zone still switches state.
		/// </summary>
		public override void OnPointerOverPanel(PointerOverFormatPanelEvent eventData)
		{
			base.OnPointerOverPanel(eventData);
			var panelModel = eventData.PanelController.Panel;
			if( panelModel.IsEnabled && panelModel.IsLeaf)
			{
				var zone = GetPointerZone(eventData.PanelController.transform, eventData.PointerPosition);
				if(zone == PointerZone.Select)
				{
					context.SetState(new SelectState(context));
				}
				else if(zone == PointerZone.Split)
				{
					context.SetState(new SplitState(context));
				}
			}
		}

		public override void OnPointerExitPanel(PointerOutOfFormatPanelEvent eventData)
		{
			base.OnPointerExitPanel(eventData);
		}

		/// <summary>
		/// Any handle entry switches to hover, whatever panels the handle joins;
		/// SplitHandleIdleState falls back to idle when the context has no current handle.
		/// </summary>
		public override void OnPointerEnterSplitHandle(PointerEnterSplitHandleEvent eventData)
		{
			base.OnPointerEnterSplitHandle(eventData);
			context.SetState(new SplitHandleIdleState(context));
		}
	}

	// select state
	public class SelectState : MultiToolState
	{
		public SelectState(MultiToolController controller) : base(controller) { }

		/// <summary>
		/// Assumes context.CurrentPanel is set on entry; the centre highlight stays until OnExit
		/// clears it.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();
			Atto.Core.Get<CursorManager>().SetCursor(CursorType.Hand);
			context.CurrentPanel.HighlightCenter();
		}

		public override void OnExit()
		{
			base.OnExit();

			context.CurrentPanel.HighlightNone();
		}

		/// <summary>
		/// A left click on an empty panel (PanelType None), or on the panel that is already
		/// selected, opens the radial picker at the press position. A left click on any other panel
		/// only selects it, so a second click is needed to open the picker. A right click opens the
		/// dropdown at the current pointer position.
		/// </summary>
		public override void OnPointerClickPanel(ClickOnFormatPanelEvent eventData)
		{
			base.OnPointerClickPanel(eventData);
			var panelModel = eventData.PanelController.Panel;
			if(panelModel.IsEnabled && panelModel.IsLeaf)
			{
				var isEmptyPanel = eventData.PanelController.Panel.PanelContentFormat.PanelType == PanelType.None;
				// Despite its name this is a bool that is true when the clicked controller is the
				// card's selected panel.
				var panelController = context.FormatCard.SelectedPanel == eventData.PanelController;
				if(eventData.PointerEventData.button == PointerEventData.InputButton.Left)
				{
					if(isEmptyPanel || panelController)
					{
						context.ShowRadialPicker(eventData.PanelController, eventData.PointerEventData.pressPosition);
					}
					else
					{
						context.FormatCard.SelectPanel(panelModel);
					}
				}
				else if(eventData.PointerEventData.button == PointerEventData.InputButton.Right)
				{
					context.ShowDropdown(eventData.PanelController, eventData.PointerEventData.position);
				}
			}
		}

		/// <summary>
		/// Leaving the select zone while still over the panel goes back through IdleState, whose
		/// OnEnter re-checks the zone and may move on to SplitState.
		/// </summary>
		public override void OnPointerOverPanel(PointerOverFormatPanelEvent eventData)
		{
			base.OnPointerOverPanel(eventData);

			var zone = GetPointerZone(eventData.PanelController.transform, eventData.PointerPosition);
			
			if(zone != PointerZone.Select)
			{
				context.SetState(new IdleState(context));
			}
		}

		public override void OnPointerExitPanel(PointerOutOfFormatPanelEvent eventData)
		{
			base.OnPointerExitPanel(eventData);
			context.SetState(new IdleState(context));
		}
	}

	// split handle hover
	public class SplitHandleIdleState : MultiToolState
	{
		/// <summary>
		/// Anchors of both panels, captured when a left-button potential drag starts and handed to
		/// DragSplitHandleState for the undo command.
		/// </summary>
		private Vector2 originalFirstAnchorMin;
		private Vector2 originalFirstAnchorMax;
		private Vector2 originalSecondAnchorMin;
		private Vector2 originalSecondAnchorMax;

		/// <summary>
		/// Set by a left-button potential drag and cleared by a left click; decides whether leaving
		/// the handle starts a drag or returns to idle.
		/// </summary>
		private bool isPotentiallyDragging;
		/// <summary>
		/// Set just before switching to the drag state so that OnExit keeps the handle highlight
		/// and resize cursor for the drag.
		/// </summary>
		private bool keepHandleState;

		public SplitHandleIdleState(MultiToolController context) : base(context)
		{
			this.keepHandleState = false;
		}

		/// <summary>
		/// A horizontal handle gets the vertical resize cursor because it moves along y. The colour
		/// shows whether the handle can merge: both panels must be leaves, which is the same test
		/// the right-click merge uses.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();

			var splitHandle = context.CurrentSplitHandle;
			if(splitHandle != null )
			{
				if(splitHandle.SplitMode == SplitMode.Horizontal)
				{
					Atto.Core.Get<CursorManager>().SetCursor(CursorType.VerticalResize);
				}
				else
				{
					Atto.Core.Get<CursorManager>().SetCursor(CursorType.HorizontalResize);
				}

				if(splitHandle.FirstPanel.Panel.IsLeaf && splitHandle.SecondPanel.Panel.IsLeaf)
				{
					var color = new Color32(0xF2, 0x9D, 0x49, 0xFF);
					splitHandle.Colorize(color);
					splitHandle.HighLight(true, color);
				}
				else
				{
					splitHandle.Colorize(FormatCardController.NonMergeableHandleColor);
					splitHandle.HighLight(true, FormatCardController.NonMergeableHandleColor);
				}
			}
			else
			{
				// Without a current handle there is nothing to hover, so the state falls back to
				// idle.
				context.SetState(new IdleState(context));
			}
		}

		public override void OnExit()
		{
			base.OnExit();

			if(!keepHandleState)
			{
				context.FormatCard.HighlightSplitHandles(false);
				Atto.Core.Get<CursorManager>().SetCursor(CursorType.Default);
			}
		}

		/// <summary>
		/// A right click merges the two panels through a history command when both are leaves, and
		/// otherwise shows a toast. A left click that ends without a drag clears
		/// isPotentiallyDragging and shows the divider help text.
		/// </summary>
		public override void OnPointerClickSplitHandle(PointerClickOnSplitHandleEvent eventData)
		{
			base.OnPointerClickSplitHandle(eventData);
			
			var handleModel = eventData.SplitHandle;

			if(eventData.InputButton == PointerEventData.InputButton.Right)
			{
				var firstPanel = handleModel.FirstPanel.Panel;
				var secondPanel = handleModel.SecondPanel.Panel;

				if(firstPanel.IsLeaf && secondPanel.IsLeaf)
				{
					var ds = Atto.Core.Get<HistoryManager>();
					ds.EnqueueAction(CommandCatalog.MergePanels(firstPanel.Id, secondPanel.Id), false);
				}
				else
				{
					// cant merge cause of the design of the tree
					// in this case the merge handle should look different
					// and this toast should be avoided to show
					// but this is used in case I forget to change the visual behaviour of the handles

					var ic = Atto.Core.Get<InterfaceManager>();
					ic.ShowToast(ScriptLocalization.Blueprint.CantMerge);
				}
			}
			else if(eventData.InputButton == PointerEventData.InputButton.Left)
			{
				isPotentiallyDragging = false;

				var ic = Atto.Core.Get<InterfaceManager>();
				ic.ShowToast(ScriptLocalization.Blueprint.DividerHelp);
			}
			
		}

		public override void OnSplitHandleInitializePotentialDrag(SplitHandleInitializePotentialDragEvent eventData)
		{
			base.OnSplitHandleInitializePotentialDrag(eventData);

			// allow the drag action only with left button
			if(eventData.PointerEventData.button == PointerEventData.InputButton.Left)
			{
				// For other buttons, isPotentiallyDragging and the stored anchors keep their
				// previous values.
				isPotentiallyDragging = true;

				// save original anchor points in case the user cancels this drag
				var firstPanel = eventData.SplitHandle.FirstPanel.Panel;
				var secondPanel = eventData.SplitHandle.SecondPanel.Panel;
				originalFirstAnchorMin = firstPanel.AnchorMin;
				originalFirstAnchorMax = firstPanel.AnchorMax;
				originalSecondAnchorMin = secondPanel.AnchorMin;
				originalSecondAnchorMax = secondPanel.AnchorMax;
			}
		}

		/// <summary>
		/// Switches to the drag state with the anchors recorded in the potential-drag handler.
		/// </summary>
		public override void OnSplitHandleBeginDrag(SplitHandleBeginDragEvent eventData)
		{
			base.OnSplitHandleBeginDrag(eventData);
			keepHandleState = true;
			context.SetState(new DragSplitHandleState(context, originalFirstAnchorMin, originalFirstAnchorMax, originalSecondAnchorMin, originalSecondAnchorMax));
		}

		/// <summary>
		/// The pointer can leave the thin handle before BeginDrag is raised. While a left-button
		/// press is pending, this exit is treated as the start of the drag rather than the end of
		/// the hover.
		/// </summary>
		public override void OnPointerExitSplitHandle(PointerExitSplitHandleEvent eventData)
		{
			base.OnPointerExitSplitHandle(eventData);

			if(isPotentiallyDragging)
			{
				keepHandleState = true;
				context.SetState(new DragSplitHandleState(context, originalFirstAnchorMin, originalFirstAnchorMax, originalSecondAnchorMin, originalSecondAnchorMax));
			}
			else
			{
				context.SetState(new IdleState(context));
			}
		}
	}

	// split state
	public class SplitState : MultiToolState
	{
		public SplitState(MultiToolController context) : base(context)
		{}

		/// <summary>
		/// Assumes context.CurrentPanel is set; the preview starts at the nearest edge point that
		/// the controller tracks.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();
			
			context.CurrentPanel.HighlightEdge();
			
			// show split preview
			context.FormatCard.SplitPreview.ShowPreview(context.CurrentPanel.GetComponent<RectTransform>(), context.NearestPointInRectLine);
		}

		public override void OnExit()
		{
			base.OnExit();
			context.CurrentPanel.HighlightNone();
			
			// hide split preview
			context.FormatCard.SplitPreview.HidePreview();
		}

		/// <summary>
		/// Inside the split zone only the preview moves; other zones switch state, and events from
		/// disabled or non-leaf panels are ignored.
		/// </summary>
		public override void OnPointerOverPanel(PointerOverFormatPanelEvent eventData)
		{
			base.OnPointerOverPanel(eventData);
			var panelModel = eventData.PanelController.Panel;
			
			if( panelModel.IsEnabled && panelModel.IsLeaf)
			{
				var zone = GetPointerZone(eventData.PanelController.transform, eventData.PointerPosition);
				if(zone == PointerZone.Split)
				{
					// update split preview
					context.FormatCard.SplitPreview.UpdatePreview(eventData.NearestPointInRectangle);
				}
				else if( zone == PointerZone.Select)
				{
					context.SetState(new SelectState(context));
				}
				else
				{
					context.SetState(new IdleState(context));
				}
			}
		}

		/// <summary>
		/// A click on an enabled leaf panel enqueues a split through history; this handler does not
		/// change the state itself.
		/// </summary>
		public override void OnPointerClickPanel(ClickOnFormatPanelEvent eventData)
		{
			base.OnPointerClickPanel(eventData);
			var panelModel = eventData.PanelController.Panel;
			if(panelModel.IsEnabled && panelModel.IsLeaf)
			{
				var normalizedPoint = eventData.NormalizedClickPoint;
				SplitMode splitMode;
				float splitPoint;

				// A click on the left or right edge (x exactly 0 or 1) gives a horizontal split at
				// the click's height; any other point gives a vertical split at its x. For
				// example, (1, 0.3) splits horizontally at 0.3 and (0.25, 0) splits vertically at
				// 0.25.
				if(normalizedPoint.x == 0 || normalizedPoint.x == 1)
				{
					splitMode = SplitMode.Horizontal;
					splitPoint = normalizedPoint.y;
				}
				else
				{
					splitMode = SplitMode.Vertical;
					splitPoint = normalizedPoint.x;
				}

				var formatManager = Atto.Core.Get<FormatManager>();
				if(formatManager.FitToGrid)
				{
					var parentRect = eventData.PanelController.GetComponent<RectTransform>();
					// Snapping uses the clicked panel's own rect as its reference, whereas
					// dragging uses the handle's PanelsParent.
					splitPoint = context.FormatCard.GridController.GetFitToGridValue(parentRect, splitPoint, splitMode == SplitMode.Horizontal);
				}

				// split the panel
				var ds = Atto.Core.Get<HistoryManager>();
				var splitAction = CommandCatalog.SplitPanel(panelModel.Id, splitMode, splitPoint);
				ds.EnqueueAction(splitAction, false);

			}
		}

		/// <summary>
		/// Leaving the panel returns to idle, whatever zone the pointer was in.
		/// </summary>
		public override void OnPointerExitPanel(PointerOutOfFormatPanelEvent eventData)
		{
			base.OnPointerExitPanel(eventData);
			context.SetState(new IdleState(context));
		}
    }
}
