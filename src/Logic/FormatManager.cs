using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Services;
using I2.Loc;
using Atto;

namespace CardCreator.Logic
{
    /// <summary>
    /// Applies every edit to the current format and raises a matching event, usually carrying old
    /// and new values, so listeners can redraw or undo.
    /// </summary>
    public class FormatManager
    {
		public static readonly int MaxLayerCount = 16;

		public static readonly float MinPadding = -0.1f;
		public static readonly float MaxPadding = 0.25f;

		public static readonly float MinSpacing = 0f;
		public static readonly float MaxSpacing = 0.1f;

		public static readonly float MinGridSize = 0.05f;
		public static readonly float MaxGridSize = 1f;

		private static readonly string ShowGridDataBaseId = "ShowGridDataBaseId";
		private static readonly string FitToGridDataBaseId = "FitToGridDataBaseId";

		private bool showGrid;
		private bool fitToGrid;
		private DataBase dataBase;
		private Clipboard clipboard;

		public CardFormat CardFormat { get; private set; }
		public EventSystem Events { get; private set; }

		public bool ShowGrid
		{
			get
			{
				return showGrid;
			}
			set
			{
				SetShowGrid(value);
			}
		}

		public bool FitToGrid
		{
			get
			{
				return fitToGrid;
			}
			set
			{
				SetFitToGrid(value);
			}
		}

		/// <summary>
		/// The currently selected side.
		/// </summary>
		/// <value>The selected side.</value>
		public CardSide SelectedSide { get; private set; }

		/// <summary>
		/// The currently selected layer.
		/// </summary>
		/// <value>The selected.</value>
		public FormatLayer SelectedLayer { get; private set; }

		public FormatManager()
		{
			Events = new EventSystem(false);
			dataBase = Core.Get<DataBase>();
			clipboard = Core.Get<Clipboard>();
		}

		/// <summary>
		/// The main initialization method.
		/// </summary>
		/// <param name="cardFormat"></param>
		/// <param name="notify"></param>
		public void Initialize(CardFormat cardFormat, bool notify = true)
		{
			CardFormat = cardFormat;

			SelectedSide = CardSide.Front;
			// Selects the topmost front layer; this expects the front side to hold at least one
			// layer.
			SelectedLayer = cardFormat[CardSide.Front, cardFormat.FrontLayers.Count - 1];

			if (notify)
			{
				Events.TriggerEvent(new InitializeFormatEvent(cardFormat));
			}
		}

		/// <summary>
		/// Create a new format.
		/// </summary>
		/// <param name="name">Name of the format.</param>
		/// <param name="description">Description of the format.</param>
		/// <param name="id">Id to assign the new format. If none then a new one will be generated.</param>
		/// <returns></returns>
		public CardFormat NewFormat(string name, string description, Guid id = default(Guid))
		{
			CardFormat cardFormat = null;
			cardFormat = LoadDefaultFormat();
			cardFormat.Name = name;
			cardFormat.Description = description;
			// Fresh ids keep the new format from sharing ids with the default blueprint; a given
			// id then replaces only the format's own id.
			cardFormat.AssignNewIds();

			if (id != default(Guid))
			{
				cardFormat.SetId(id);
			}

			// Initialize raises InitializeFormatEvent before NewFormatEvent, so listeners see the
			// format set up first.
			Initialize(cardFormat);
			Events.TriggerEvent(new NewFormatEvent(cardFormat));

			// The saved grid toggles are applied through the setters, so a change raises its
			// event; a failed load turns the toggle off.
			dataBase.Load<bool>(ShowGridDataBaseId, false)
			    .Catch((e) => SetShowGrid(false))
			    .Done((value) => SetShowGrid(value));

			dataBase.Load<bool>(FitToGridDataBaseId, false)
			    .Catch((e) => SetFitToGrid(false))
			    .Done((value) => SetFitToGrid(value));

			return cardFormat;
		}

		/// <summary>
		/// Reset the current format.
		/// </summary>
		public void Reset()
		{
			NewFormat("Default Format", "This is the default format");
		}

		/// <summary>
		/// Sets the main panel where the card title would be display.
		/// </summary>
		/// <param name="mainPanelId"></param>
		public void SetMainField(Guid mainPanelId)
		{
			if (mainPanelId != CardFormat.MainPanelId)
			{
				Guid oldMainPanelId = CardFormat.MainPanelId;
				CardFormat.MainPanelId = mainPanelId;
				Events.TriggerEvent(new FormatChangeMainFieldEvent(CardFormat, oldMainPanelId, mainPanelId));
			}
		}

		/// <summary>
		/// Unsets the mainPanelId
		/// </summary>
		/// <param name="mainPanelId"></param>
		public void UnsetMainField(Guid mainPanelId)
		{
			// Clears the main panel silently, with no event, and only when the given id is the
			// current main panel.
			if (mainPanelId == CardFormat.MainPanelId)
			{
				CardFormat.MainPanelId = Guid.Empty;
			}
		}

		/// <summary>
		/// Changes the width of the CardFormat.
		/// </summary>
		/// <param name="width"></param>
		public void SetWidth(float width)
		{
			var layoutSettings = CardFormat.LayoutSettings;
			// Setting the same width is a no-op and raises no event.
			if (width != layoutSettings.Width)
			{
				var previousWidth = layoutSettings.Width;
				layoutSettings.Width = width;
				Events.TriggerEvent(new CardFormatChangeDimensionsEvent(CardFormat, width, layoutSettings.Height, previousWidth, layoutSettings.Height));
			}
		}

		/// <summary>
		/// Changes the height of the CardFormat.
		/// </summary>
		/// <param name="height"></param>
		public void SetHeight(float height)
		{
			var layoutSettings = CardFormat.LayoutSettings;
			if (height != layoutSettings.Height)
			{
				var previousHeight = layoutSettings.Height;
				layoutSettings.Height = height;
				Events.TriggerEvent(new CardFormatChangeDimensionsEvent(CardFormat, layoutSettings.Width, height, layoutSettings.Width, previousHeight));
			}
		}

		/// <summary>
		/// Changes the size of the grid in the CardFormat.
		/// </summary>
		/// <param name="gridSizeH"></param>
		/// <param name="gridSizeV"></param>
		/// <param name="offset"></param>
		/// <param name="squareGrid"></param>
		/// <param name="centerIntersection"></param>
		/// <param name="forceUpdate"></param>
		public void SetGridSize(float gridSizeH, float gridSizeV, Vector2 offset, bool squareGrid, bool centerIntersection, bool forceUpdate = false)
		{
			var layoutSettings = CardFormat.LayoutSettings;

			// Grid sizes are clamped to 0.05..1; the event carries the clamped values, not the
			// requested ones.
			gridSizeH = Mathf.Clamp(gridSizeH, MinGridSize, MaxGridSize);
			gridSizeV = Mathf.Clamp(gridSizeV,MinGridSize, MaxGridSize);

			layoutSettings.GridSizeH = gridSizeH;
			layoutSettings.GridSizeV = gridSizeV;
			layoutSettings.Offset = offset;
			layoutSettings.SquareGrid = squareGrid;
			layoutSettings.CenterIntersection = centerIntersection;

			// This event always fires, even when nothing changed.
			Events.TriggerEvent(new FormatChangeGridEvent(new Vector2(gridSizeH, gridSizeV), offset, squareGrid, centerIntersection));
		}

		/// <summary>
		/// Enables or disables the format grid from showing up.
		/// </summary>
		/// <param name="showGrid"></param>
		public void SetShowGrid(bool showGrid)
		{
			// The value is persisted before it is stored and announced, so it survives restarts.
			if (showGrid != this.showGrid)
			{
			dataBase.Save<bool>(ShowGridDataBaseId, showGrid);
				this.showGrid = showGrid;
			Events.TriggerEvent(new FormatChangeShowGridEvent(showGrid));
		}
        }

		/// <summary>
		/// Enables or disables the format grid fit the panels.
		/// </summary>
		/// <param name="fitToGrid"></param>
		public void SetFitToGrid(bool fitToGrid)
		{
			if (fitToGrid != this.fitToGrid) 
			{
				dataBase.Save<bool>(FitToGridDataBaseId, fitToGrid);
				this.fitToGrid = fitToGrid;
				Events.TriggerEvent(new FormatChangeFitToGridEvent(fitToGrid));
			}
        }

        #region Layers
		/// <summary>
		/// Creates a new layer on the specified cardSide.
		/// </summary>
		/// <param name="cardSide">The side where the layer will be placed.</param>
		/// <returns>The new layer created.</returns>
		public FormatLayer NewLayer(CardSide cardSide)
		{
            // Appending at the current count puts the new layer on top.
            return InsertLayer(cardSide, CardFormat.LayerCount(cardSide));
		}

		/// <summary>
		/// Inserts a new layer on the specified index.
		/// </summary>
		/// <param name="cardSide">The cardSide to be placed.</param>
		/// <param name="index">The index to place the layer on.</param>
		/// <returns></returns>
		public FormatLayer InsertLayer(CardSide cardSide, int index)
		{
			FormatLayer newLayer = CardFormat.InsertLayer(cardSide, index);
			Events.TriggerEvent(new NewFormatLayerEvent(CardFormat, cardSide, newLayer, index));
			return newLayer;
    }

		/// <summary>
		/// Inserts a given layer to a CardSide on a specified index.
		/// </summary>
		/// <param name="layer"></param>
		/// <param name="cardSide"></param>
		/// <param name="index"></param>
		public void InsertLayer(FormatLayer layer, CardSide cardSide, int index)
		{
			CardFormat.InsertLayer(layer, cardSide, index);
			Events.TriggerEvent(new NewFormatLayerEvent(CardFormat, cardSide, layer, index));
					}

		/// <summary>
		/// Creates a new layer based on an existing one.
		/// </summary>
		/// <param name="layerId">The id of the layer to duplicate.</param>
		/// <returns></returns>
		public FormatLayer DuplicateLayer(Guid layerId)
		{
			FormatLayer newLayer = null;
			FormatLayer original = CardFormat.GetLayer(layerId); 
			CardSide cardSide = CardSide.Back;
			// The side is found by searching the front layers; anything not there is taken as
			// back.
			if (CardFormat.GetLayers(CardSide.Front).Find(x => x.Id == original.Id) != null)
			{
				cardSide = CardSide.Front;
			}
            // Duplicates are refused at 16 layers, and null is returned.
            if (CardFormat.LayerCount(cardSide) < MaxLayerCount)
            {
                newLayer = original.Duplicate();
                // The copy goes right above the original.
                var newIndex = CardFormat.GetLayers(cardSide).IndexOf(original) + 1;
                InsertLayer(newLayer, cardSide, newIndex);
            }
            return newLayer;
        }

		/// <summary>
		/// Removes a layer at the specified index.
		/// </summary>
		/// <param name="cardSide">The side holding the layer.</param>
		/// <param name="index">The index of the layer to remove.</param>
		public bool RemoveLayer(CardSide cardSide, int index)
		{
			bool removed = false;
			if (index >= 0 && CardFormat.LayerCount(cardSide) > index)
			{
				// The last layer on a side is never removed.
				if (CardFormat.LayerCount(cardSide) > 1)
				{
					// Selection moves to the layer below, or to the one above when removing index
					// 0, before the removal so the selected layer never points at a removed one.
					if (index > 0)
					{
						SelectLayer(cardSide, index - 1);
					}
					else
					{
						SelectLayer(cardSide, index + 1);
					}

					FormatLayer layer = CardFormat[cardSide, index];
            		CardFormat.RemoveLayerAt(cardSide, index);
            		Events.TriggerEvent(new FormatLayerRemoveEvent(CardFormat, layer, cardSide, index));

					// Each layer above the removed one has shifted down by one; an index event is
					// raised for each, e.g. removing 1 of 4 reports 2→1 and 3→2.
					for (int i = index; i < CardFormat.LayerCount(cardSide); i++)
					{
						Events.TriggerEvent(new FormatLayerChangeIndexEvent(CardFormat, cardSide, CardFormat[cardSide, i], i + 1, i));
					}

					removed = true;
				}
			}
			return removed;
		}

		/// <summary>
		/// Switches the indexes of two layers.
		/// </summary>
		/// <param name="layerAIndex"></param>
		/// <param name="layerBIndex"></param>
		public void SwitchLayer(CardSide cardSide, int layerAIndex, int layerBIndex)
		{
			int layerCount = CardFormat.LayerCount(cardSide);
			// Both indexes must be in range and different; otherwise only a warning is logged.
			if (layerAIndex >= 0 && layerAIndex < layerCount 
				    && layerBIndex >= 0 && layerBIndex < layerCount
				    && layerAIndex != layerBIndex)
			{
				// Both layers are read before the swap so each event names the layer that moved.
				var layers = CardFormat.GetLayers(cardSide);
				var layerA = layers[layerAIndex];
				var layerB = layers[layerBIndex];
				CardFormat.SwapLayers(cardSide, layerAIndex, layerBIndex);
				Events.TriggerEvent(new FormatLayerChangeIndexEvent(CardFormat, cardSide, layerA, layerAIndex, layerBIndex));
				Events.TriggerEvent(new FormatLayerChangeIndexEvent(CardFormat, cardSide, layerB, layerBIndex, layerAIndex));
			}
			else
			{
				Debug.LogWarning(string.Format("Cant switch {0} to {1} layers...", layerAIndex, layerBIndex));
			}
    	}

		/// <summary>
		/// Selects the given layer.
		/// </summary>
		/// <param name="cardSide"></param>
		/// <param name="index"></param>
		public FormatLayer SelectLayer(CardSide cardSide, int index)
		{
			FormatLayer layer = null;
			// A negative index is not rejected here, so callers must pass one of 0 or more.
			if (CardFormat.LayerCount(cardSide) > index)
			{
				layer = CardFormat[cardSide, index];
				if (layer != SelectedLayer)
				{
					SelectedLayer = layer;
					// A side change is announced before the layer change, so listeners see the new
					// side first.
					if (cardSide != SelectedSide)
					{
						SelectedSide = cardSide;
						Events.TriggerEvent(new FormatChangeSelectedCardSideEvent(cardSide));
					}
					Events.TriggerEvent(new FormatChangeSelectedLayerEvent(cardSide, layer, index));
				}
			}
			return layer;
		}

		/// <summary>
		/// Sets the padding of a given layer.
		/// </summary>
		/// <param name="layerId"></param>
		/// <param name="padding"></param>
		/// <param name="forceUpdate"></param>
		public void SetLayerPadding(Guid layerId, float padding, bool forceUpdate = false)
        {
            FormatLayer formatLayer = CardFormat.GetLayer(layerId);
            // forceUpdate raises the event even when the padding did not change.
            if (formatLayer != null && (padding != formatLayer.Padding || forceUpdate))
            {
				float previousPadding = formatLayer.Padding;
				formatLayer.Padding = padding;
				Events.TriggerEvent(new FormatLayerChangePaddingEvent(CardFormat, formatLayer, padding, previousPadding));
            }
        }

		/// <summary>
		/// Sets the layer name of a given layer.
		/// </summary>
		/// <param name="cardSide"></param>
		/// <param name="layerIndex"></param>
		/// <param name="name"></param>
		public void SetLayerName(CardSide cardSide, int layerIndex, string name)
		{
			string oldName = CardFormat[cardSide, layerIndex].LayerName;
			CardFormat[cardSide, layerIndex].LayerName = name;
			Events.TriggerEvent(new FormatLayerChangeNameEvent(cardSide, layerIndex, oldName, name));
		}

		/// <summary>
		/// Gets the index of the current seelected layer.
		/// </summary>
		/// <returns></returns>
		public int GetSelectedLayerIndex()
		{
			// Any other side value is treated as front.
			switch (SelectedSide)
			{
				case CardSide.Front:
					return CardFormat.FrontLayers.IndexOf(SelectedLayer);
				case CardSide.Back:
					return CardFormat.BackLayers.IndexOf(SelectedLayer);
				default:
					return CardFormat.FrontLayers.IndexOf(SelectedLayer);
			}
		}
        #endregion

        #region Panel modifiers.
		/// <summary>
		/// Sets the Panel material.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="definition"></param>
		public void SetPanelMaterial(Guid panelId, PanelMaterialDefinition definition)
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				PanelMaterialDefinition oldMaterialDefinition = panel.PanelMaterial;
				panel.PanelMaterial = definition;
				Events.TriggerEvent(new FormatPanelSetPanelMaterialEvent(CardFormat, panel, oldMaterialDefinition, definition));
			}
		}

		/// <summary>
		/// Changes the name of the panel with the given id.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool SetPanelName(Guid panelId, string name)
		{
			bool success = false;
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				var previousPanelName = panel.PanelName;
				panel.PanelName = name;
				success = true;
				Events.TriggerEvent(new FormatPanelChangeNameEvent(CardFormat, panel, previousPanelName, name));
			}
			return success;
		}

		public void SetPanelSortOrder(Guid panelId, int value)
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				// The event fires even if the sort order did not change.
				CardFormat.ChangePanelSortOrder(panel, value);
				Events.TriggerEvent(new CardFormatChangePanelSortOrderEvent(CardFormat, panel, value));
			}
		}

		/// <summary>
		/// Sets the IsEditable flag of the panel.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="value"></param>
		public void SetPanelIsLocked(Guid panelId, bool value)
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				panel.IsLocked = value;
				Events.TriggerEvent(new FormatPanelChangeIsEditableEvent(CardFormat, panel, value));
			}
		}

		/// <summary>
		/// Sets the Rotation of a given panel.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="rotation"></param>
		public void SetPanelRotation(Guid panelId, PanelRotationType rotation)
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				if (panel.Rotation != rotation)
				{
					PanelRotationType oldRotation = panel.Rotation;
					panel.Rotation = rotation;
					Events.TriggerEvent(new FormatPanelChangeRotationEvent(CardFormat, panel, oldRotation, rotation));
				}
			}
		}

		/// <summary>
		/// Sets the padding in a given panel.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="padding"></param>
		public void SetPanelPadding(Guid panelId, Padding padding)
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				if (panel.Padding != padding)
				{
					Padding oldPadding = panel.Padding;
					panel.Padding = padding;
					Events.TriggerEvent(new FormatPanelChangePaddingEvent(CardFormat, panel, oldPadding, padding));
				}
			}
		}

		/// <summary>
		/// Enables or disables a given panel.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="value"></param>
		public void SetPanelEnabled(Guid panelId, bool value)
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				if (panel.IsEnabled != value)
				{
					panel.IsEnabled = value;
					Events.TriggerEvent(new FormatPanelChangeEnableEvent(CardFormat, panel, value));
				}
			}
		}

		/// <summary>
		/// Resizes a given panel.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="anchorMin"></param>
		/// <param name="anchorMax"></param>
		public void ResizePanel(Guid panelId, Vector2 anchorMin, Vector2 anchorMax)
		{
			// Anchors whose min is not below max on both axes are rejected without notice.
			if (!AreAnchorsInverse(anchorMin, anchorMax))
			{
				FormatPanel panel = CardFormat.GetPanel(panelId);
				if (panel != null)
				{
					ApplyResizeAndNotify(panel, anchorMin, anchorMax);
				}
			}
		}

		/// <summary>
		/// Sets the content type of a given panel.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="type"></param>
		public void SetPanelContentType(Guid panelId, PanelType type)
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				if (panel.PanelContentFormat.PanelType != type)
				{
					IPanelContentFormat oldPanelContentFormat = panel.PanelContentFormat;
					// Changing the type replaces the content with a fresh empty one, so earlier
					// content is lost.
					panel.PanelContentFormat = PanelContentFormatFactory.CreatePanelContent(type);
                    // The first text panel becomes the main field when none is set; this happens
                    // before the content event.
                    if (type == PanelType.Text && CardFormat.MainPanelId == Guid.Empty)
                    {
                        SetMainField(panelId);
                    }
					Events.TriggerEvent(new FormatPanelChangeContentEvent(CardFormat, panel, panel.PanelContentFormat, oldPanelContentFormat));
				}
			}
		}

		/// <summary>
		/// Updates the content of the selected panel.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="contentUpdater"></param>
		/// <typeparam name="T"></typeparam>
		public void UpdatePanelContent<T>(Guid panelId, Action<T> contentUpdater) where T : IPanelContentFormat
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				// A clone is taken before the update so the event carries the previous content.
				IPanelContentFormat oldData = panel.PanelContentFormat.Clone() as IPanelContentFormat;
				// The cast throws if the panel content is not of type T.
				contentUpdater((T)panel.PanelContentFormat);
				Events.TriggerEvent(new FormatPanelUpdateContentEvent(CardFormat, panel, oldData));
			}
		}

		/// <summary>
		/// Cuts the contents of a given panel.
		/// </summary>
		/// <param name="panelId"></param>
		public void CutPanelContent(Guid panelId)
		{
			FormatPanel panel = CardFormat.GetPanel(panelId);
			if (panel != null)
			{
				// Content and material are copied before the type is cleared, since clearing
				// replaces the content.
				clipboard.CopyCloneable<IPanelContentFormat>(panel.PanelContentFormat);
				clipboard.CopyCloneable<PanelMaterialDefinition>(panel.PanelMaterial);
				SetPanelContentType(panelId, PanelType.None);
			}
		}

		/// <summary>
		/// Sets the clipboard data as the content of a given panel.
		/// </summary>
		/// <param name="panelId"></param>
		public void PastePanelContent(Guid panelId)
		{
			if (CardFormat.GetPanel(panelId) != null)
			{
				var pasteContent = clipboard.Paste<IPanelContentFormat>();
				// The type is set first so the panel has a fresh content of the pasted type before
				// it is filled in.
				SetPanelContentType(panelId, pasteContent.PanelType);
				UpdatePanelContent<IPanelContentFormat>(panelId, (content) => content.Initialize(pasteContent));
				var pastePanelMaterial = clipboard.Paste<PanelMaterialDefinition>();
				SetPanelMaterial(panelId, pastePanelMaterial);
			}
		}
		#endregion

		#region Split and Merge

		/// <summary>
		/// Sets the global spacing for a split.
		/// </summary>
		/// <param name="layerId"></param>
		/// <param name="value"></param>
		/// <param name="forceUpdate"></param>
		public void SetSplitSpacing(Guid layerId, float value, bool forceUpdate = false)
		{
			FormatLayer formatLayer = CardFormat.GetLayer(layerId);
			if (formatLayer != null)
			{
				// Values outside 0..0.1 throw instead of being clamped.
				if (value >= MinSpacing && value <= MaxSpacing)
				{
					if (value != formatLayer.Spacing || forceUpdate)
					{
						var oldSpacing = formatLayer.Spacing;
						formatLayer.Spacing = value;
						Events.TriggerEvent(new FormatChangeSplitSpacingEvent(CardFormat, formatLayer, oldSpacing, value));
					}
				}
				else
				{
					throw new ArgumentException(string.Format("The splitSpacing must be >= {0} and <= {1}", MinSpacing, MaxSpacing));
				}
			}
		}

		/// <summary>
		/// Splits a panel applying its padding.
		/// </summary>
		/// <param name="panelId"></param>
		/// <param name="mode"></param>
		/// <param name="splitPoint"></param>
		/// <param name="firstNewPanelId">The splitted panel can be being new if it does not have a spacing.</param>
		/// <param name="secondNewPanelId"></param>
		/// <returns></returns>
		public SplitPanelResult SplitPanel(Guid panelId, SplitMode mode, float splitPoint, Guid firstNewPanelId = default(Guid), Guid secondNewPanelId = default(Guid))
		{
			var result = CardFormat.SplitPanel(panelId, mode, splitPoint);
			if (result != null)
			{
				// A split panel can no longer be the main field.
				UnsetMainField(panelId);

				FormatPanel splittedPanel = result.SplittedPanel;
				FormatPanel createdPanel = result.CreatedPanel;

				// firstNewPanelId is used only when the split created a new first panel; the
				// created panel takes secondNewPanelId whenever given.
				if (result.IsSplittedPanelNew)
				{
					if (firstNewPanelId != default(Guid))
					{
                        splittedPanel.SetId(firstNewPanelId);
					}
				}

				if (secondNewPanelId != default(Guid))
				{
					createdPanel.SetId(secondNewPanelId);
				}

				if (result.IsSplittedPanelNew)
				{
					// The new panel is announced with full 0..1 anchors, then its real anchors are
					// restored, so listeners create it over the whole parent.
					var anchorMin = splittedPanel.AnchorMin;
					var anchorMax = splittedPanel.AnchorMax;
					splittedPanel.AnchorMin = Vector2.zero;
					splittedPanel.AnchorMax = Vector2.one;
					Events.TriggerEvent(new NewFormatPanelEvent(CardFormat, result.SplittedPanel));
					splittedPanel.AnchorMin = anchorMin;
					splittedPanel.AnchorMax = anchorMax;
				}

				CardSide cardSide = CardSide.Front;
				if (CardFormat.GetLayers(CardSide.Back).Find(x => x.FindPanel(splittedPanel.Id) != null) != null)
				{
					cardSide = CardSide.Back;
				}

				// When the split panel is new, its parent is reported as the panel that was split.
				Events.TriggerEvent(new PanelSplitEvent(CardFormat, cardSide, 
												   result.IsSplittedPanelNew ? splittedPanel.Parent : splittedPanel, 
												   result.SplittedPanel, result.CreatedPanel));

				// Both halves take the content type of the panel that was split, so the new panels
				// start with fresh content of that type.
				var panelType = result.IsSplittedPanelNew ? splittedPanel.Parent.PanelContentFormat.PanelType : splittedPanel.PanelContentFormat.PanelType;
				if (result.IsSplittedPanelNew)
				{
					SetPanelContentType(splittedPanel.Id, panelType);
				}

				SetPanelContentType(createdPanel.Id, panelType);

			}
			return result;
		}

		/// <summary>
		/// Resizes two split panel keeping them in the same place.
		/// </summary>
		/// <param name="firstPanelId"></param>
		/// <param name="firstAnchorMin"></param>
		/// <param name="firstAnchorMax"></param>
		/// <param name="secondPanelId"></param>
		/// <param name="secondAnchorMin"></param>
		/// <param name="secondAnchorMax"></param>
		public void ResizeSplitPanels(Guid firstPanelId, Vector2 firstAnchorMin, Vector2 firstAnchorMax, Guid secondPanelId, Vector2 secondAnchorMin, Vector2 secondAnchorMax)
		{
			if (!AreAnchorsInverse(firstAnchorMin, firstAnchorMax) && !AreAnchorsInverse(secondAnchorMin, secondAnchorMax))
			{
				var firstPanel = CardFormat.GetPanel(firstPanelId);
				var secondPanel = CardFormat.GetPanel(secondPanelId);
				if (firstPanel != null && secondPanel != null)
				{				
					// The requested rects are checked against neighbours before anything changes,
					// so a rejected resize leaves both panels as they were.
					var firstSiblings = CardFormat.GetSiblingPanels(x => x.Id == firstPanelId);
					var secondSiblings = CardFormat.GetSiblingPanels(x => x.Id == secondPanelId);

					if (firstSiblings != null && secondSiblings != null)
					{
						var firstRect = GetRect(firstAnchorMin, firstAnchorMax);
						var secondRect = GetRect(secondAnchorMin, secondAnchorMax);
						// Each panel is tested against its own neighbours, using the other panel's
						// new rect when that panel is one of them.
						var overlap1 = OverlapsAnySibling(firstPanel, firstRect, secondPanel, secondRect, firstSiblings);
						var overlap2 = OverlapsAnySibling(secondPanel, secondRect, firstPanel, firstRect, secondSiblings);
						if (!overlap1 && !overlap2)
						{
							ApplyResizeAndNotify(firstPanel, firstAnchorMin, firstAnchorMax);
							ApplyResizeAndNotify(secondPanel, secondAnchorMin, secondAnchorMax);
						}
					}
				}
			}
		}

		/// <summary>
		/// Merges two panels together into one.
		/// </summary>
		/// <param name="firstPanel"></param>
		/// <param name="secondPanel"></param>
		/// <returns></returns>
		public MergePanelsResult MergePanels(Guid firstPanel, Guid secondPanel)
		{
			var mergeResult = CardFormat.MergePanels(firstPanel, secondPanel);
			if (mergeResult != null)
			{
				CardSide cardSide = CardSide.Front;
				if (CardFormat.GetLayers(CardSide.Back).Find(x => x.FindPanel(mergeResult.RemainingPanel.Id) != null) != null)
				{
					cardSide = CardSide.Back;
				}
				Events.TriggerEvent(new PanelMergeEvent(CardFormat, cardSide, mergeResult.RemainingPanel, mergeResult.RemovedPanels));
			}
			return mergeResult;
		}
		#endregion

		private CardFormat LoadDefaultFormat()
		{
			var oss = new List<CardFormat>();
			// The default blueprint is read from streaming assets; only the first format in the
			// file is used.
			BlueprintSerializerJSON.Deserialize(System.IO.File.ReadAllText(Application.streamingAssetsPath + "/Windows/Defaults/DefaultBlueprint.json"), oss);
			CardFormat cardFormats = oss[0];

			// Only size, grid size and layers are taken from the blueprint; the name and id are
			// new.
			CardFormat newFormat = new CardFormat(ScriptLocalization.Common.Unnamed, Guid.NewGuid());
			newFormat.MainPanelId = Guid.Empty;

			newFormat.LayoutSettings.Width = cardFormats.LayoutSettings.Width;
			newFormat.LayoutSettings.Height = cardFormats.LayoutSettings.Height;
			newFormat.LayoutSettings.GridSizeH = cardFormats.LayoutSettings.GridSizeH;
			newFormat.LayoutSettings.GridSizeV = cardFormats.LayoutSettings.GridSizeV;

			foreach (var frontLayer in cardFormats.FrontLayers)
			{
				newFormat.AddLayer(frontLayer, CardSide.Front);
			}

			foreach (var backLayer in cardFormats.BackLayers)
			{
				newFormat.AddLayer(backLayer, CardSide.Back);
			}
			
			return newFormat;
		}

		private bool AreAnchorsInverse(Vector2 anchorMin, Vector2 anchorMax)
		{
			// Equal values count as inverse, so zero-width or zero-height panels are rejected.
			return anchorMin.x >= anchorMax.x || anchorMin.y >= anchorMax.y;
		}

		/// <summary>
		/// Determines if any of the panels sibling overlaps the panel.
		/// </summary>
		/// <param name="panel"></param>
		/// <param name="panelRect"></param>
		/// <param name="resizedSibling"></param>
		/// <param name="siblingRect"></param>
		/// <param name="siblings"></param>
		/// <returns></returns>
		private bool OverlapsAnySibling(FormatPanel panel, Rect panelRect, FormatPanel resizedSibling, Rect siblingRect, List<FormatPanel> siblings)
		{
			bool overlap = false;
			// Only the siblings directly before and after in the list are checked, not all
			// siblings.
			var currentIndex = siblings.IndexOf(panel);
			if (currentIndex > 0)
			{
				var previousPanel = siblings[currentIndex - 1];
				Rect previousPanelRect;
				if (previousPanel == resizedSibling)
				{
					previousPanelRect = siblingRect;
				}
				else 
				{
					previousPanelRect = GetRect(previousPanel.AnchorMin, previousPanel.AnchorMax);
				}
				overlap |= OverlapsSibling(panelRect, previousPanelRect);
			}

			if (currentIndex >= 0 && currentIndex < siblings.Count - 1)
			{
				var nextPanel = siblings[currentIndex + 1];
				Rect nextPanelRect;
				if (nextPanel == resizedSibling)
				{
					nextPanelRect = siblingRect;
				}
				else 
				{
					nextPanelRect = GetRect(nextPanel.AnchorMin , nextPanel.AnchorMax);
				}
				overlap |= OverlapsSibling(panelRect, nextPanelRect);
			}

			return overlap;
		}

		private bool OverlapsSibling(Rect panelRect, Rect siblingRect)
		{
			// Rects that only share an edge do not overlap, since the tests use <= and >=.
			return !(panelRect.xMax <= siblingRect.xMin || panelRect.xMin >= siblingRect.xMax || panelRect.yMax <= siblingRect.yMin || panelRect.yMin >= siblingRect.yMax);
		}

		private Rect GetRect(Vector2 anchorMin, Vector2 anchorMax)
		{
			float x = anchorMin.x;
			float y = anchorMin.y; 
			// Anchors (0.2,0.1)-(0.5,0.4) give a rect at (0.2,0.1) of 0.3 by 0.3.
			float width = anchorMax.x - anchorMin.x;
			float height = anchorMax.y - anchorMin.y;
			return new Rect(x, y, width, height);
		}

		private FormatLayer ApplyResizeAndNotify(FormatPanel panel, Vector2 anchorMin, Vector2 anchorMax)
		{
			var oldAnchorMin = panel.AnchorMin;
			var oldAnchorMax = panel.AnchorMax;
			panel.AnchorMin = anchorMin;
			panel.AnchorMax = anchorMax;
			// The owning layer is looked up after the change so the event can say which layer to
			// redraw.
			var layer = CardFormat.GetLayer(x => x.FindPanel(panel.Id) != null);
			Events.TriggerEvent(new ResizePanelEvent(CardFormat, layer, panel, oldAnchorMin, oldAnchorMax, panel.AnchorMin, panel.AnchorMax));
			return layer;
		}
    }
}
