/*
 * Builds undoable editor commands: each public factory fetches a manager from Core, reads whatever
 * prior state its undo needs, and returns a ClosureCommand pairing an execute closure with an undo
 * closure. The commands cover code replacements, the card collection, the card format's layers and
 * panels, inline graphics, project formats and screen navigation. Most factories read the value to
 * restore when the command is built, so the snapshot reflects state at build time rather than at
 * execute time. Where execute creates something (a set, card, layer or format), the created object
 * is stored in a captured local that undo reads, so undo only acts after an execute.
 * GetPanelsToRecover and RecoverPanels snapshot and restore per-card panel content, keyed by card
 * id, around format edits that delete panels. GetGroupedCommand chains commands, running them
 * forward and undoing them in reverse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Atto;
using MaterialUI;
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Services;
using CardCreator.UI;

namespace CardCreator.Logic
{
	/// <summary>
	/// Holds no state of its own: every closure captures the manager instance that Core returned
	/// when its factory ran, together with the locals declared in that factory.
	/// </summary>
	public static class CommandCatalog
	{
		/// <summary>
		/// Undo removes the entry by its code alone; the value is only needed by execute.
		/// </summary>
		public static ICommand AddCodeReplacer( string code, string value )
		{
			// Resolved once here, so both closures act on this same manager instance.
			var replacementManager = Core.Get<CodeReplacementManager>();
			Action execute = () => {
				replacementManager.Add( code, value );
			};
			Action undo = () =>
			{
				replacementManager.Remove( code );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The replacement text is read when the command is built, not inside execute, so undo
		/// re-adds the text the code had at that moment.
		/// </summary>
		public static ICommand RemoveCodeReplacer( string code )
		{
			var replacementManager = Core.Get<CodeReplacementManager>();
			string removedString = replacementManager.GetCustomString( code );
			Action execute = () => {
				replacementManager.Remove( code );
			};
			Action undo = () =>
			{
				replacementManager.Add( code, removedString );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo is the same rename with the codes swapped, so it expects newCode to still name the
		/// entry when undo runs.
		/// </summary>
		public static ICommand RenameCodeReplacer( string lastCode, string newCode )
		{
			var replacementManager = Core.Get<CodeReplacementManager>();
			Action execute = () => {
				replacementManager.Rename( lastCode, newCode );
			};
			Action undo = () =>
			{
				replacementManager.Rename( newCode, lastCode );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// lastReplacement is captured at build time through GetCustomString; undo writes it back
		/// with the same UpdateReplacement call that execute uses.
		/// </summary>
		public static ICommand UpdateCodeReplacement( string code, string newReplacement )
		{
			var replacementManager = Core.Get<CodeReplacementManager>();
			string lastReplacement = replacementManager.GetCustomString( code );
			Action execute = () => {
				replacementManager.UpdateReplacement( code, newReplacement );
			};
			Action undo = () =>
			{
				replacementManager.UpdateReplacement( code, lastReplacement );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// newCardSet is shared by both closures: execute stores the set the manager created, and
		/// undo removes it by that set's id. Before any execute it is null, and undo then does
		/// nothing.
		/// </summary>
		public static ICommand AddCardSet( string name, Guid formatId )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>( );
			CardSet newCardSet = null;
			Action execute = () =>
			{
				newCardSet = collectionManager.AddCardSet( name, formatId );
			};
			Action undo = () =>
			{
				if ( newCardSet != null )
				{
					collectionManager.RemoveCardSet( newCardSet.Id );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The set object and its position are looked up when the command is built, so undo
		/// reinserts the same CardSet instance at its old place; removing the third of five sets
		/// captures index 2 and undo inserts back at 2.
		/// </summary>
		public static ICommand RemoveCardSet( Guid cardSetId )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			int index = collectionManager.CardCollection.CardSetList.FindIndex(x => x.Id == cardSetId);
			CardSet cardSet = collectionManager.CardCollection.CardSetList[ index ];
			Action execute = () =>
			{
				collectionManager.RemoveCardSet( cardSetId );
			};
			Action undo = () =>
			{
				if ( cardSet != null )
				{
					collectionManager.InsertCardSet( cardSet, index );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// duplicate holds the copy made by the most recent execute, and undo removes that copy by
		/// its id.
		/// </summary>
		public static ICommand DuplicateCardSet( Guid cardSetId )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			CardSet duplicate = null;
			Action execute = () =>
			{
				duplicate = collectionManager.DuplicateCardSet( cardSetId );
			};
			Action undo = () =>
			{
				collectionManager.RemoveCardSet( duplicate.Id );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The current name is read at build time through FindCardSet and restored by undo with the
		/// same rename call.
		/// </summary>
		public static ICommand RenameCardSet( Guid cardSetId, string name )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			string lastName = collectionManager.CardCollection.FindCardSet(x => x.Id == cardSetId).Name;
			Action execute = () =>
			{
				collectionManager.RenameCardSet( cardSetId, name );
			};
			Action undo = () =>
			{
				collectionManager.RenameCardSet( cardSetId, lastName );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// newCard is set by each execute to the card AddCard returned; undo removes that card
		/// object and does nothing if execute has not run.
		/// </summary>
		public static ICommand AddCard( Guid cardSetId )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>( );
			CardInfo newCard = null;
			Action execute = () =>
			{
				newCard = collectionManager.AddCard( cardSetId );
			};
			Action undo = () =>
			{
				if ( newCard != null )
				{
					collectionManager.RemoveCard( newCard );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Moves a card between two sets after a drag and keeps the UI owner of the dragged row or
		/// slot in step. When both ids are equal it returns the three-argument overload instead,
		/// which does not touch the UI objects.
		/// </summary>
		public static ICommand MoveCard(
			GameObject draggable,
			GameObject originalParent,
			GameObject newParent,
			Guid oldCardSetId,
			Guid newCardSetId,
			CardInfo card,
			int newIndex )
		{
			if ( oldCardSetId == newCardSetId )
			{
				return CommandCatalog.MoveCard( oldCardSetId, card, newIndex );
			}

			CollectionManager collectionManager = Core.Get<CollectionManager>();
			CardSet oldCardSet = collectionManager.CardCollection.FindCardSet( cs => cs.Id == oldCardSetId );
			CardSet newCardSet = collectionManager.CardCollection.FindCardSet( cs => cs.Id == newCardSetId );
			CardInfo newCard = null;

			// The UI owners are resolved once from the dragged object and the two parents.
			// Depending on which view the drag came from, either the data-table pair with its row
			// or the thumbnail pair with its slot is found, and the others come back null.
			ThumbnailModeController oldSlotController = originalParent.GetComponentInParent<ThumbnailModeController>();
			ThumbnailModeController newSlotController = newParent.GetComponentInParent<ThumbnailModeController>();
			
			CardCollectionSlotController slot = draggable.GetComponentInParent<CardCollectionSlotController>();
			
			DataModeTable oldTable = originalParent.GetComponentInParent<DataModeTable>();
			DataModeTable newTable = newParent.GetComponentInParent<DataModeTable>();

			DataModeRowPlaceholder row = draggable.GetComponentInParent<DataModeRowPlaceholder>();

			// Stays -1 until execute has found the card in the old set; undo uses it as the signal
			// that there is something to reverse.
			int lastIndex = -1;

			Action execute = () =>
			{
				
				if ( oldCardSet != null && newCardSet != null )
				{
					// The count is checked before the card leaves, so a set holding a single card
					// first receives a new card from AddCard and is never left empty; undo removes
					// that card again through newCard.
					if ( oldCardSet.CardList.Count <= 1 )
					{
						newCard = collectionManager.AddCard( oldCardSetId );
					}

					// The old position is taken before removal so undo can insert the card back at
					// the same place.
					lastIndex = oldCardSet.CardList.FindIndex( c => c.Id == card.Id );
					oldCardSet.CardList.Remove( card );
					newCardSet.CardList.Insert( newIndex, card );
					// Raised with card.Amount as both old and new amount, once while the card
					// still carries the old set id and once after ReplaceCardSet, with the move
					// event for newIndex between them.
					collectionManager.Events.TriggerEvent( new CardCollectionUpdateAmountEvent( card, card.Amount, card.Amount ) );
					card.ReplaceCardSet( newCardSetId );
					collectionManager.Events.TriggerEvent( new CardCollectionMoveCardEvent( card, newIndex ) );
					collectionManager.Events.TriggerEvent( new CardCollectionUpdateAmountEvent( card, card.Amount, card.Amount ) );
					// Makes Unity recompute canvas layout immediately, before the row or slot is
					// re-registered with its new owner.
					Canvas.ForceUpdateCanvases();

					// Only one view's bookkeeping is moved: the data tables when both tables and
					// the row exist, otherwise the thumbnail controllers when both controllers and
					// the slot exist.
					if ( oldTable != null && newTable != null && row != null )
					{
						oldTable.UnsuscribeRow( row );
						newTable.SubscribeRow( row, newIndex );
                    }
					else if ( oldSlotController != null && newSlotController != null && slot != null )
					{
						oldSlotController.UnsuscribeCard( slot );
						newSlotController.SubscribeCard( slot, newIndex );
					}
				}
			};
			Action undo = () =>
			{
				// Undo runs only after an execute that found the card (lastIndex >= 0) and only
				// when both sets were found at build time.
				if ( lastIndex >= 0 && oldCardSet != null && newCardSet != null )
				{
					if ( newCard != null )
					{
						collectionManager.RemoveCard( newCard );
					}

					if ( draggable != null )
					{
						// In the data view the object reparented is three levels above the dragged
						// one; in the thumbnail view the dragged object itself is reparented and
						// put back under layout control by clearing ignoreLayout. SetParent with
						// false keeps the local position, rotation and scale.
						if ( oldTable != null )
						{
							draggable.transform.parent.parent.parent.SetParent( originalParent.transform, false );
						}
						else if ( oldSlotController != null )
						{
							draggable.transform.SetParent( originalParent.transform, false );
							draggable.GetAddComponent<LayoutElement>().ignoreLayout = false;
						}
					}

					// Mirrors execute in reverse: the card leaves the new set, returns to
					// lastIndex in the old set, gets the old set id back, and the same three
					// events are raised with lastIndex.
					newCardSet.CardList.Remove( card );
					oldCardSet.CardList.Insert( lastIndex, card );
					collectionManager.Events.TriggerEvent( new CardCollectionUpdateAmountEvent( card, card.Amount, card.Amount ) );
					card.ReplaceCardSet( oldCardSetId );
					collectionManager.Events.TriggerEvent( new CardCollectionMoveCardEvent( card, lastIndex ) );
					collectionManager.Events.TriggerEvent( new CardCollectionUpdateAmountEvent( card, card.Amount, card.Amount ) );
					Canvas.ForceUpdateCanvases();

					// The row or slot is handed from the new owner back to the old one at its old
					// index, using the same view test as execute.
					if ( oldTable != null && newTable != null && row != null )
					{
						newTable.UnsuscribeRow( row );
						oldTable.SubscribeRow( row, lastIndex );
					}
					else if ( oldSlotController != null && newSlotController != null && slot != null )
					{
						newSlotController.UnsuscribeCard( slot );
						oldSlotController.SubscribeCard( slot, lastIndex );
					}
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Reorders a card inside one set. The old index is read inside execute each time it runs,
		/// so a redo records the position the card holds at that moment. Example: moving a card
		/// from 4 to 1 records 4, and undo moves it back to 4.
		/// </summary>
		public static ICommand MoveCard( Guid cardSetId, CardInfo card, int newIndex )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			int lastIndex = -1;
			Action execute = () =>
			{
				CardSet set = collectionManager.CardCollection.FindCardSet( cs => cs.Id == cardSetId );
				// When the set id is not found nothing moves and lastIndex keeps its previous
				// value, which is -1 before any successful execute.
				if ( set != null )
				{
					lastIndex = set.CardList.FindIndex( c => c.Id == card.Id );
					collectionManager.MoveCard( cardSetId, card, newIndex );
					Canvas.ForceUpdateCanvases();
				}
			};
			Action undo = () => {
				if ( lastIndex >= 0 )
				{
					collectionManager.MoveCard( cardSetId, card, lastIndex );
					Canvas.ForceUpdateCanvases();
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo removes the copy returned by the latest execute; before any execute newCard is null
		/// and undo does nothing.
		/// </summary>
		public static ICommand DuplicateCard( Guid cardId )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>( );
			CardInfo newCard = null;
			Action execute = () =>
			{
				newCard = collectionManager.DuplicateCard( cardId );
			};
			Action undo = () =>
			{
				if ( newCard != null )
				{
					collectionManager.RemoveCard( newCard );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The owning set is found by reference with Contains, and the card's index in it is
		/// captured at build time for InsertCard.
		/// </summary>
		public static ICommand RemoveCard( CardInfo cardInfo )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>( );
			CardSet cardSet = collectionManager.CardCollection.FindCardSet( x => x.CardList.Contains( cardInfo ) );
			// The last card of a set is never removed: the factory returns a command whose execute
			// and undo both do nothing.
			if ( cardSet.CardList.Count <= 1 )
			{
				return new ClosureCommand( () => {}, () => {} );
			}

			int index = cardSet.CardList.IndexOf( cardInfo );
			Action execute = () =>
			{
				collectionManager.RemoveCard( cardInfo );
			};
			Action undo = () =>
			{
				if ( cardSet != null )
				{
					collectionManager.InsertCard( cardSet.Id, cardInfo, index );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The enabled flag is read from the collection panel when the command is built, and undo
		/// writes it back through SetPanelEnabled.
		/// </summary>
		public static ICommand SetCollectionPanelEnabled( Guid panelId, bool value )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>( );
			bool lastIsPanelEnabled = collectionManager.CardCollection.FindPanel( x => x.Id == panelId ).IsEnabled;
			Action execute = () =>
			{
				collectionManager.SetPanelEnabled( panelId, value );
			};
			Action undo = () =>
			{
				collectionManager.SetPanelEnabled( panelId, lastIsPanelEnabled );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The padding to restore is read from the panel when the command is built.
		/// </summary>
		public static ICommand SetCollectionPanelPadding( Guid panelId, Padding padding )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>( );
			CardPanel panel = collectionManager.CardCollection.FindPanel( x => x.Id == panelId );
			Padding lastPadding = panel.Padding.Value;

			Action execute = () =>
			{
				collectionManager.SetPanelPadding( panelId, padding );
			};
			Action undo = () =>
			{
				collectionManager.SetPanelPadding( panelId, lastPadding );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Rotation is captured at build time and restored with the same manager call that execute
		/// uses.
		/// </summary>
		public static ICommand SetCollectionPanelRotation( Guid panelId, PanelRotationType rotation )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>( );
			PanelRotationType lastRotation = collectionManager.CardCollection.FindPanel( x => x.Id == panelId ).Rotation;

			Action execute = () =>
			{
				collectionManager.SetPanelRotation( panelId, rotation );
			};
			Action undo = () =>
			{
				collectionManager.SetPanelRotation( panelId, lastRotation );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The panel's content is snapshotted through Clone when the command is built. Undo does
		/// not swap in the snapshot; it passes it to Initialize on the panel's current content of
		/// type T.
		/// </summary>
		public static ICommand UpdatePanelContent<T>( Guid panelId, Action<T> contentUpdater )
			where T : IPanelContent
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			// With as, a Clone result that is not an IPanelContent becomes null rather than
			// throwing.
			IPanelContent lastPanelContent = collectionManager.CardCollection.FindPanel( x => x.Id == panelId ).PanelContent.Clone() as IPanelContent;

			Action execute = () =>
			{
				collectionManager.UpdatePanelContent<T>(
					panelId, ( T content ) => contentUpdater.Invoke( content ) );
			};
			Action undo = () =>
			{
				collectionManager.UpdatePanelContent<T>(
					panelId, ( T content ) => content.Initialize( lastPanelContent ) );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// lastContent is the CardInfo object found under targetId when the command is built, and
		/// undo pastes that object back onto the same target id.
		/// </summary>
		public static ICommand PasteCollectionCard( Guid targetId, CardInfo cardInfo )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			CardInfo lastContent = collectionManager.CardCollection.FindCard( x => x.Id == targetId );

			Action execute = () =>
			{
				collectionManager.PasteCard( targetId, cardInfo );
			};
			Action undo = () =>
			{
				collectionManager.PasteCard( targetId, lastContent );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The card's amount is read at build time; undo sets it back with UpdateCardAmount.
		/// </summary>
		public static ICommand UpdateCardAmount( Guid cardId, int amount )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			int lastAmount = collectionManager.CardCollection.FindCard( x => x.Id == cardId ).Amount;

			Action execute = () =>
			{
				collectionManager.UpdateCardAmount( cardId, amount );
			};
			Action undo = () =>
			{
				collectionManager.UpdateCardAmount( cardId, lastAmount );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo is the opposite single-step move applied to the same set object.
		/// </summary>
		public static ICommand MoveCardSetUp( CardSet cardSet )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			Action execute = () =>
			{
				collectionManager.MoveCardSetUp( cardSet );
			};
			Action undo = () =>
			{
				collectionManager.MoveCardSetDown( cardSet );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo is the opposite single-step move, MoveCardSetUp, on the same set.
		/// </summary>
		public static ICommand MoveCardSetDown( CardSet cardSet )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			Action execute = () =>
			{
				collectionManager.MoveCardSetDown( cardSet );
			};
			Action undo = () =>
			{
				collectionManager.MoveCardSetUp( cardSet );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The set's current position is captured at build time through IndexOf, and undo moves the
		/// set back to it.
		/// </summary>
		public static ICommand MoveCardSet( CardSet cardSet, int index )
		{
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			int lastIndex = collectionManager.CardCollection.CardSetList.IndexOf( cardSet );
			Action execute = () =>
			{
				collectionManager.MoveCardSet( cardSet, index );
			};
			Action undo = () =>
			{
				if ( index > -1 )
				{
					collectionManager.MoveCardSet( cardSet, lastIndex );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The previously loaded format object is kept, and undo initializes with it again. When no
		/// format was loaded at build time, undo does nothing. Both calls pass true as the second
		/// argument; the panel edits below pass false.
		/// </summary>
		public static ICommand InitializeFormat( CardFormat cardFormat )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			CardFormat previousFormat = formatManager.CardFormat;

			Action execute = () =>
			{
				formatManager.Initialize( cardFormat, true );
			};
			Action undo = () =>
			{
				if ( previousFormat != null )
				{
					formatManager.Initialize( previousFormat, true );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The main panel id current at build time is what undo sets back.
		/// </summary>
		public static ICommand SetMainField( Guid mainPanelId )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			Guid lastMainField = formatManager.CardFormat.MainPanelId;

			Action execute = () =>
			{
				formatManager.SetMainField( mainPanelId );
			};
			Action undo = () =>
			{
				formatManager.SetMainField( lastMainField );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo calls SetMainField with the main panel id current at build time, which can differ
		/// from mainPanelId.
		/// </summary>
		public static ICommand UnsetMainField( Guid mainPanelId )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			Guid lastMainField = formatManager.CardFormat.MainPanelId;

			Action execute = () =>
			{
				formatManager.UnsetMainField( mainPanelId );
			};
			Action undo = () =>
			{
				formatManager.SetMainField( lastMainField );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The width to restore is read from the format's layout settings at build time.
		/// </summary>
		public static ICommand SetWidth( float width )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			float lastWidth = formatManager.CardFormat.LayoutSettings.Width;

			Action execute = () =>
			{
				formatManager.SetWidth( width );
			};
			Action undo = () =>
			{
				formatManager.SetWidth( lastWidth );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The height to restore is read from the format's layout settings at build time.
		/// </summary>
		public static ICommand SetHeight( float height )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			float lastHeight = formatManager.CardFormat.LayoutSettings.Height;

			Action execute = () =>
			{
				formatManager.SetHeight( height );
			};
			Action undo = () =>
			{
				formatManager.SetHeight( lastHeight );
			};

			return new ClosureCommand( execute, undo );
		}

		public static ICommand SetGridSize(
			float gridSizeH,
			float gridSizeV,
			float previousGridSizeH = float.NaN,
			float previousGridSizeV = float.NaN )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			float lastGridSizeH = formatManager.CardFormat.LayoutSettings.GridSizeH;
			if ( !float.IsNaN( previousGridSizeH ) ) lastGridSizeH = previousGridSizeH;
			float lastGridSizeV = formatManager.CardFormat.LayoutSettings.GridSizeV;
			if ( !float.IsNaN( previousGridSizeV ) ) lastGridSizeV = previousGridSizeV;

			Action execute = () =>
			{
			};
			Action undo = () =>
			{
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// One flag drives both show-grid and fit-to-grid in each direction; only ShowGrid is read
		/// at build time, and undo applies it to both settings.
		/// </summary>
		public static ICommand SetShowAndFitGrid( bool showGrid )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			bool lastShowGrid = formatManager.ShowGrid;

			Action execute = () =>
			{
				formatManager.SetShowGrid( showGrid );
				formatManager.SetFitToGrid( showGrid );
			};
			Action undo = () =>
			{
				formatManager.SetShowGrid( lastShowGrid );
				formatManager.SetFitToGrid( lastShowGrid );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// FitToGrid is read when the command is built and restored by undo.
		/// </summary>
		public static ICommand SetFitToGrid( bool fitToGrid )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			bool lastFitToGrid = formatManager.FitToGrid;

			Action execute = () =>
			{
				formatManager.SetFitToGrid( fitToGrid );
			};
			Action undo = () =>
			{
				formatManager.SetFitToGrid( lastFitToGrid );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The side's layer count before adding is the index undo removes; with three front layers,
		/// undo removes front index 3.
		/// </summary>
		public static ICommand NewLayer( CardSide cardSide )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			int newLayerIndex = formatManager.CardFormat.LayerCount( cardSide );
			Action execute = () =>
			{
				formatManager.NewLayer( cardSide );
			};
			Action undo = () =>
			{
				formatManager.RemoveLayer( cardSide, newLayerIndex );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo removes whatever layer sits at index on that side when it runs.
		/// </summary>
		public static ICommand InsertLayer( CardSide cardSide, int index )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			Action execute = () =>
			{
				formatManager.InsertLayer( cardSide, index );
			};
			Action undo = () =>
			{
				formatManager.RemoveLayer( cardSide, index );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Inserts an existing layer object; undo removes the layer at the same side and index.
		/// </summary>
		public static ICommand InsertLayer( FormatLayer layer, CardSide cardSide, int index )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			Action execute = () =>
			{
				formatManager.InsertLayer( layer, cardSide, index );
			};
			Action undo = () =>
			{
				formatManager.RemoveLayer( cardSide, index );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// newLayer is set by execute; undo does nothing before that.
		/// </summary>
		public static ICommand DuplicateLayer( Guid layerId )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			FormatLayer newLayer = null;
			Action execute = () =>
			{
				newLayer = formatManager.DuplicateLayer( layerId );
			};
			Action undo = () =>
			{
				if ( newLayer != null )
				{
					// Undo finds the source layer by id, searching the front side first and then
					// the back, and removes the layer right after it. Example: a source at back
					// index 2 gives -1 on the front, then 2 on the back, so back index 3 is
					// removed.
					FormatLayer layer = formatManager.CardFormat.GetLayer( layerId );
					int index = formatManager.CardFormat.GetLayers( CardSide.Front ).IndexOf( layer );
					CardSide side = CardSide.Front;
					if ( index < 0 )
					{
						index = formatManager.CardFormat.GetLayers( CardSide.Back ).IndexOf( layer );
						side = CardSide.Back;
					}

					formatManager.RemoveLayer( side, index + 1 );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Removing a format layer drops its panels from every card built on that format, so the
		/// card content is gathered before removal and written back on undo.
		/// </summary>
		public static ICommand RemoveLayer( CardSide cardSide, int index )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			FormatLayer layerToRemove = formatManager.CardFormat[ cardSide, index ];

            CollectionManager collectionManager = Core.Get<CollectionManager>();
            // Only sets whose BlueprintId equals the loaded format's id are visited.
            List<CardSet> cardSets = collectionManager.CardCollection.CardSetList.FindAll( x => x.BlueprintId == formatManager.CardFormat.Id );
            Dictionary<Guid, List<CardPanel>> cardsToRecover = new Dictionary<Guid, List<CardPanel>>();
            for ( int i = 0; i < cardSets.Count; i++ )
            {
                List<CardInfo> cards = cardSets[ i ].CardList;
                for ( int j = 0; j < cards.Count; j++ )
                {
                    // Stores, per card id, the Panels list of that card's layer for the removed
                    // format layer; the list is read again only when undo runs.
                    CardLayer layer = cards[ j ].FindLayer( x => x.FormatLayerId == layerToRemove.Id );
                    cardsToRecover.Add( cards[ j ].Id, layer.Panels );
                }
            }

			Action execute = () =>
			{
				formatManager.RemoveLayer( cardSide, index );
			};
			Action undo = () =>
			{
				// The removed FormatLayer object is reinserted first, so the card panels for it
				// exist before their content is written back.
				formatManager.InsertLayer( layerToRemove, cardSide, index );

                foreach ( KeyValuePair<Guid, List<CardPanel>> entry in cardsToRecover )
                {
                    // Each card is looked up again by id and its panels are matched by
                    // FormatPanelId, not by object reference.
                    CardInfo card = collectionManager.CardCollection.FindCard( x => x.Id == entry.Key );
                    List<CardPanel> panelsToRecover = entry.Value;
                    for ( int i = 0; i < panelsToRecover.Count; i++ )
                    {

                        CardPanel currentCardPanel = card.FindPanel( ( CardPanel x ) => x.FormatPanelId == panelsToRecover[ i ].FormatPanelId );
                        // A clone of the stored content is assigned, and the stored panel keeps
                        // its own content object.
                        currentCardPanel.PanelContent = panelsToRecover[ i ].PanelContent.Clone() as IPanelContent;
                    }
                }

			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo repeats the identical call; exchanging the same two layers a second time returns
		/// both to their places.
		/// </summary>
		public static ICommand SwitchLayer( CardSide cardSide, int layerAIndex, int layerBIndex )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			Action execute = () =>
			{
				formatManager.SwitchLayer( cardSide, layerAIndex, layerBIndex );
			};
			Action undo = () =>
			{
				formatManager.SwitchLayer( cardSide, layerAIndex, layerBIndex );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The selected side and layer index current at build time are what undo reselects.
		/// </summary>
		public static ICommand SelectLayer( CardSide cardSide, int index )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			CardSide lastCardSide = formatManager.SelectedSide;
			int lastIndex = formatManager.GetSelectedLayerIndex();
			Action execute = () =>
			{
				formatManager.SelectLayer( cardSide, index );
			};
			Action undo = () =>
			{
				formatManager.SelectLayer( lastCardSide, lastIndex );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// previousPadding lets the caller name the value undo restores; NaN, the default, means
		/// use the layer's current padding. Example: if the layer already shows 10 but the change
		/// began at 4, passing previousPadding 4 makes undo restore 4 instead of 10.
		/// </summary>
		public static ICommand SetLayerPadding( Guid layerId, float padding, float previousPadding = float.NaN )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			float lastPadding = formatManager.CardFormat.GetLayer( layerId ).Padding;
			// IsNaN is needed here because NaN never compares equal to itself, including NaN.
			if ( !float.IsNaN( previousPadding ) )
			{
				lastPadding = previousPadding;
			}

			Action execute = () =>
			{
				formatManager.SetLayerPadding( layerId, padding, true );
			};
			Action undo = () =>
			{
				formatManager.SetLayerPadding( layerId, lastPadding, true );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The old name is read by side and index, and both closures address the layer by that
		/// index, not by its id.
		/// </summary>
		public static ICommand SetLayerName( CardSide cardSide, int layerIndex, string name )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			string lastName = formatManager.CardFormat[ cardSide, layerIndex ].LayerName;
			Action execute = () =>
			{
				formatManager.SetLayerName( cardSide, layerIndex, name );
			};
			Action undo = () =>
			{
				formatManager.SetLayerName( cardSide, layerIndex, lastName );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The material definition current at build time is kept and passed back by undo.
		/// </summary>
		public static ICommand SetPanelMaterial( Guid panelId, PanelMaterialDefinition definition )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			PanelMaterialDefinition lastDefinition = formatManager.CardFormat.GetPanel( panelId ).PanelMaterial;
			Action execute = () =>
			{
				formatManager.SetPanelMaterial( panelId, definition );
			};
			Action undo = () =>
			{
				formatManager.SetPanelMaterial( panelId, lastDefinition );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Edits a panel of a format that may not be the loaded one. When formatToEdit differs from
		/// the format loaded at build time, it is loaded with Initialize(..., false), the edit is
		/// made, and the format that was loaded at build time is loaded back.
		/// </summary>
		public static ICommand SetPanelName( Guid formatId, Guid panelId, string name )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			CardFormat lastFormat = formatManager.CardFormat;
			ProjectManager projectManager = Core.Get<ProjectManager>();
			CardFormat formatToEdit = projectManager.Formats.Find( f => f.Id == formatId );
			// The old name is read from formatToEdit, not from the loaded format.
			string lastPanelName = formatToEdit.GetPanel( panelId ).PanelName;
			Action execute = () =>
			{
				// The comparison uses lastFormat from build time, so both closures return to that
				// format, not to whatever format is loaded when they run.
				if ( lastFormat != formatToEdit )
				{
					formatManager.Initialize( formatToEdit, false );
				}
				formatManager.SetPanelName( panelId, name );
				if ( lastFormat != null && lastFormat != formatToEdit )
				{
					formatManager.Initialize( lastFormat, false );
				}
			};
			Action undo = () =>
			{
				if ( lastFormat != formatToEdit )
				{
					formatManager.Initialize( formatToEdit, false );
				}
				formatManager.SetPanelName( panelId, lastPanelName );
				if ( lastFormat != null && lastFormat != formatToEdit )
				{
					formatManager.Initialize( lastFormat, false );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Same load, edit and reload sequence as SetPanelName, applied to the panel's sort order.
		/// </summary>
		public static ICommand ChangePanelSortOrder( Guid formatId, Guid formatPanelId, int sortOrder )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			CardFormat lastFormat = formatManager.CardFormat;
			ProjectManager projectManager = Core.Get<ProjectManager>();
			CardFormat formatToEdit = projectManager.Formats.Find( f => f.Id == formatId );
			// The sort order to restore is read from formatToEdit when the command is built.
			int lastPanelSortOrder = formatToEdit.GetPanel( formatPanelId ).SortOrder;
			Action execute = () =>
			{
				if ( lastFormat != formatToEdit )
				{
					formatManager.Initialize( formatToEdit, false );
				}
				formatManager.SetPanelSortOrder( formatPanelId, sortOrder );
				if ( lastFormat != null && lastFormat != formatToEdit )
				{
					formatManager.Initialize( lastFormat, false );
				}
			};
			Action undo = () =>
			{
				if ( lastFormat != formatToEdit )
				{
					formatManager.Initialize( formatToEdit, false );
				}
				formatManager.SetPanelSortOrder( formatPanelId, lastPanelSortOrder );
				if ( lastFormat != null && lastFormat != formatToEdit )
				{
					formatManager.Initialize( lastFormat, false );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// No prior state is read; undo sets the opposite of value.
		/// </summary>
		public static ICommand SetPanelIsLocked( Guid formatPanelId, bool value )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			Action execute = () =>
			{
				formatManager.SetPanelIsLocked( formatPanelId, value );
			};
			Action undo = () =>
			{
				formatManager.SetPanelIsLocked( formatPanelId, !value );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The format panel's rotation current at build time is restored by undo.
		/// </summary>
		public static ICommand SetFormatPanelRotation( Guid panelId, PanelRotationType rotation )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			PanelRotationType lastRotation = formatManager.CardFormat.GetPanel( panelId ).Rotation;

			Action execute = () =>
			{
				formatManager.SetPanelRotation( panelId, rotation );
			};
			Action undo = () =>
			{
				formatManager.SetPanelRotation( panelId, lastRotation );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The format panel's padding is read at build time and restored by undo.
		/// </summary>
		public static ICommand SetFormatPanelPadding( Guid panelId, Padding padding )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			Padding lastPadding = formatManager.CardFormat.GetPanel( panelId ).Padding;

			Action execute = () =>
			{
				formatManager.SetPanelPadding( panelId, padding );
			};
			Action undo = () =>
			{
				formatManager.SetPanelPadding( panelId, lastPadding );
			};

			return new ClosureCommand( execute, undo );

		}

		/// <summary>
		/// The format panel's enabled flag is read when the command is built and written back by
		/// undo.
		/// </summary>
		public static ICommand SetPanelEnabled( Guid panelId, bool value )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			bool lastIsPanelEnabled = formatManager.CardFormat.GetPanel( panelId ).IsEnabled;
			Action execute = () =>
			{
				formatManager.SetPanelEnabled( panelId, value );
			};
			Action undo = () =>
			{
				formatManager.SetPanelEnabled( panelId, lastIsPanelEnabled );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Both anchors are captured at build time; undo passes them back together in one
		/// ResizePanel call.
		/// </summary>
		public static ICommand ResizePanel( Guid panelId, Vector2 anchorMin, Vector2 anchorMax )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			FormatPanel panel = formatManager.CardFormat.GetPanel( panelId );
			Vector2 lastAnchorMin = panel.AnchorMin;
			Vector2 lastAnchorMax = panel.AnchorMax;
			Action execute = () =>
			{
				formatManager.ResizePanel( panelId, anchorMin, anchorMax );
			};
			Action undo = () =>
			{
				formatManager.ResizePanel( panelId, lastAnchorMin, lastAnchorMax );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Only the content type is captured, not the settings of the content format.
		/// </summary>
		public static ICommand SetPanelContentType( Guid panelId, PanelType type  )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			PanelType lastType = formatManager.CardFormat.GetPanel( panelId ).PanelContentFormat.PanelType;
			Action execute = () =>
			{
				formatManager.SetPanelContentType( panelId, type );
			};
			Action undo = () =>
			{
				formatManager.SetPanelContentType( panelId, lastType );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Mirrors UpdatePanelContent for panel content formats: a Clone snapshot is taken at build
		/// time, and undo initializes the live format of type T from it.
		/// </summary>
		public static ICommand UpdatePanelContentFormat<T>( Guid panelId, Action<T> contentUpdater )
			where T : IPanelContentFormat
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			IPanelContentFormat lastContentFormat = formatManager.CardFormat.GetPanel( panelId ).PanelContentFormat.Clone() as IPanelContentFormat;

			Action execute = () =>
			{
				formatManager.UpdatePanelContent<T>( panelId, contentUpdater );
			};
			Action undo = () =>
			{
				formatManager.UpdatePanelContent<T>( panelId, ( T content ) => content.Initialize( lastContentFormat ) );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The content that was cut is taken back from the Clipboard right after CutPanelContent,
		/// so the snapshot is whatever the clipboard holds after the cut.
		/// </summary>
		public static ICommand CutPanelContentFormat( Guid panelId )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			IPanelContentFormat lastContentFormat = null;

			Action execute = () =>
			{
				formatManager.CutPanelContent( panelId );
				lastContentFormat = Core.Get<Clipboard>().Paste<IPanelContentFormat>();
			};
			Action undo = () =>
			{
				// Undo first restores the panel's content type, then initializes the content from
				// the snapshot, and is skipped when the clipboard gave nothing back.
				if ( lastContentFormat != null )
				{
					formatManager.SetPanelContentType( panelId, lastContentFormat.PanelType );
					formatManager.UpdatePanelContent<IPanelContentFormat>( panelId, ( IPanelContentFormat content ) => content.Initialize( lastContentFormat ) );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		public static ICommand PastePanelContentFormat( Guid panelId )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			
			// Both the content format and the material are cloned at build time, because a paste
			// replaces both.
			FormatPanel panel = formatManager.CardFormat.GetPanel( panelId );
			IPanelContentFormat lastContentFormat = panel.PanelContentFormat.Clone() as IPanelContentFormat;
			PanelMaterialDefinition lastMaterial = panel.PanelMaterial.Clone() as PanelMaterialDefinition;

			Action execute = () =>
			{
				formatManager.PastePanelContent( panelId );
			};
			Action undo = () =>
			{
				// Both clones must be non-null for undo to act; as yields null when Clone's result
				// is not of the expected type. Order: content type, then content, then material.
				if ( lastContentFormat != null && lastMaterial != null )
				{
					formatManager.SetPanelContentType( panelId, lastContentFormat.PanelType );
					formatManager.UpdatePanelContent<IPanelContentFormat>( panelId, ( IPanelContentFormat content ) => content.Initialize( lastContentFormat ) );
					formatManager.SetPanelMaterial( panelId, lastMaterial );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Same pattern as SetLayerPadding: a non-NaN previousSpacing overrides the spacing read
		/// from the layer.
		/// </summary>
		public static ICommand SetSplitSpacing( Guid layerId, float value, float previousSpacing = float.NaN )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			float lastSpacing = formatManager.CardFormat.GetLayer( layerId ).Spacing;
			if ( !float.IsNaN( previousSpacing ) )
			{
				lastSpacing = previousSpacing;
			}

			Action execute = () =>
			{
				formatManager.SetSplitSpacing( layerId, value, true );
			};
			Action undo = () =>
			{
				formatManager.SetSplitSpacing( layerId, lastSpacing, true );
			};

			return new ClosureCommand( execute, undo );
		}

		public static ICommand SplitPanel( Guid panelId, SplitMode mode, float splitPoint )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
			// The ids are created once, outside execute, so a redo after undo creates the panels
			// under the same ids and later commands that hold them stay valid.
			Guid firstNewPanelId = Guid.NewGuid();
			Guid secondNewPanelId = Guid.NewGuid();
			SplitPanelResult splitResult = null;

			// we don't have to recover panels if the mode is the same because
			// the panel does not get deleted but resized, therefore keeping its content
			Dictionary<Guid, CardPanel> panelsToRecover = null;
			// Snapshot of per-card content, taken at build time while the panel's cards still hold
			// it.
			if (formatManager.CardFormat.GetPanel(panelId).SplitMode != mode)
            	panelsToRecover = GetPanelsToRecover(panelId);

			Action execute = () =>
			{
				// splitResult keeps the two panels from the latest split; undo merges them back by
				// their ids.
				splitResult = formatManager.SplitPanel( panelId, mode, splitPoint, firstNewPanelId, secondNewPanelId );
			};
			Action undo = () =>
			{
				if ( splitResult != null )
				{
					formatManager.MergePanels( splitResult.SplittedPanel.Id, splitResult.CreatedPanel.Id );

					// Content is written back onto panelId only when a snapshot was taken.
					if ( panelsToRecover != null )
						RecoverPanels(panelId, panelsToRecover);
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The anchors undo restores come from the caller, not from the format, so the caller must
		/// pass the values from before the resize.
		/// </summary>
		public static ICommand ResizeSplitPanels(
			Guid firstPanelId, Vector2 firstAnchorMin, Vector2 firstAnchorMax,
			Guid secondPanelId, Vector2 secondAnchorMin, Vector2 secondAnchorMax,
			Vector2 originalFirstAnchorMin, Vector2 originalFirstAnchorMax,
			Vector2 originalSecondAnchorMin, Vector2 originalSecondAnchorMax
			)
		{
			FormatManager formatManager = Core.Get<FormatManager>();

			Action execute = () =>
			{
				formatManager.ResizeSplitPanels( firstPanelId, firstAnchorMin, firstAnchorMax, secondPanelId, secondAnchorMin, secondAnchorMax );
			};
			Action undo = () =>
			{
				formatManager.ResizeSplitPanels( firstPanelId, originalFirstAnchorMin, originalFirstAnchorMax, secondPanelId, originalSecondAnchorMin, originalSecondAnchorMax );
			};

			return new ClosureCommand( execute, undo );
		}

		public static ICommand MergePanels( Guid firstPanelId, Guid secondPanelId )
		{
			FormatManager formatManager = Core.Get<FormatManager>();

			// Merging deletes the second panel, so each panel's content format is cloned now to
			// rebuild both panels on undo.
			FormatPanel firstPanel = formatManager.CardFormat.GetPanel( firstPanelId );
			FormatPanel secondPanel = formatManager.CardFormat.GetPanel( secondPanelId );

			IPanelContentFormat firstPanelContentFormat = firstPanel.PanelContentFormat.Clone() as IPanelContentFormat;
			IPanelContentFormat secondPanelContentFormat = secondPanel.PanelContentFormat.Clone() as IPanelContentFormat;


			// The split geometry is rebuilt from the anchors: y values for a horizontal split, x
			// values otherwise.
			SplitMode splitMode = firstPanel.SplitMode;
			float firstPanelMin;
			float secondPanelMax;
			float firstPanelMax;
			if ( splitMode == SplitMode.Horizontal )
			{
				firstPanelMin = firstPanel.AnchorMin.y;
				secondPanelMax = secondPanel.AnchorMax.y;
				firstPanelMax = firstPanel.AnchorMax.y;
			}
			else
			{
				firstPanelMin = firstPanel.AnchorMin.x;
				secondPanelMax = secondPanel.AnchorMax.x;
				firstPanelMax = firstPanel.AnchorMax.x;
			}

			// Per-card content of both panels is snapshotted before the merge removes it.
			Dictionary<Guid, CardPanel> firstPanelsToRecover = GetPanelsToRecover(firstPanelId);
            Dictionary<Guid, CardPanel> secondPanelsToRecover = GetPanelsToRecover(secondPanelId);

			// splitPoint is where the first panel's far edge falls between its near edge and the
			// second panel's far edge. Example: a first panel spanning 0.2–0.5 and a second ending
			// at 0.8 give (0.5 − 0.2) / (0.8 − 0.2) = 0.5. InverseLerp clamps the result to 0–1
			// and returns 0 when both ends are equal.
			float splitPoint = Mathf.InverseLerp(firstPanelMin, secondPanelMax, firstPanelMax);
			MergePanelsResult mergeResult = null;
			Action execute = () =>
			{
				mergeResult = formatManager.MergePanels( firstPanelId, secondPanelId );
			};
			Action undo = () =>
			{
				// Re-splits the merged panel with the original two ids, so other commands holding
				// those ids still refer to the same panels.
				SplitPanelResult splitResult = formatManager.SplitPanel( mergeResult.RemainingPanel.Id, splitMode, splitPoint, firstPanelId, secondPanelId );
				// The first panel's type, content format and card content are restored only when
				// the split reports that panel as new; the second panel's are always restored.
				if ( splitResult.IsSplittedPanelNew )
				{
					formatManager.SetPanelContentType( firstPanelId, firstPanelContentFormat.PanelType );
					formatManager.UpdatePanelContent<IPanelContentFormat>( firstPanelId, ( IPanelContentFormat content ) => content.Initialize( firstPanelContentFormat ) );
					RecoverPanels( firstPanelId, firstPanelsToRecover );
				}
				formatManager.SetPanelContentType( secondPanelId, secondPanelContentFormat.PanelType );
				formatManager.UpdatePanelContent<IPanelContentFormat>( secondPanelId, ( IPanelContentFormat content ) => content.Initialize( secondPanelContentFormat ) );

                RecoverPanels( secondPanelId, secondPanelsToRecover );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Maps each card id in the sets built on the loaded format to that card's CardPanel object
		/// for formatPanelId. The panel object itself is stored, and RecoverPanels clones its
		/// content later.
		/// </summary>
		public static Dictionary<Guid, CardPanel> GetPanelsToRecover( Guid formatPanelId )
		{
            Dictionary<Guid, CardPanel> panelsToRecover = new Dictionary<Guid, CardPanel>();
            FormatManager formatManager = Core.Get<FormatManager>();
            CollectionManager collectionManager = Core.Get<CollectionManager>();
            List<CardSet> cardSets = collectionManager.CardCollection.CardSetList.FindAll( x => x.BlueprintId == formatManager.CardFormat.Id );
            for ( int i = 0; i < cardSets.Count; i++ )
            {
				if ( cardSets[ i ].BlueprintId != formatManager.CardFormat.Id )
				{
					continue;
				}

                List<CardInfo> cards = cardSets[ i ].CardList;
                for ( int j = 0; j < cards.Count; j++ )
                {
                    CardPanel panel = cards[ j ].FindPanel( x => x.FormatPanelId == formatPanelId );
                    // Dictionary.Add throws if the same card id is seen twice.
                    panelsToRecover.Add( cards[ j ].Id, panel );
                }
            }

			return panelsToRecover;
		}

		/// <summary>
		/// Writes content back into every card of the loaded format's sets, matching panels by
		/// FormatPanelId. Every such card must have an entry in panelsToRecover, or the indexer
		/// throws KeyNotFoundException.
		/// </summary>
		public static void RecoverPanels( Guid formatPanelId, Dictionary<Guid, CardPanel> panelsToRecover )
		{
			FormatManager formatManager = Core.Get<FormatManager>();
            CollectionManager collectionManager = Core.Get<CollectionManager>();
            List<CardSet> cardSets = collectionManager.CardCollection.CardSetList.FindAll( x => x.BlueprintId == formatManager.CardFormat.Id );
            for ( int i = 0; i < cardSets.Count; i++ )
            {
				if ( cardSets[ i ].BlueprintId != formatManager.CardFormat.Id )
				{
					continue;
				}

                List<CardInfo> cards = cardSets[ i ].CardList;
                for ( int j = 0; j < cards.Count; j++ )
                {
                    CardPanel currentCardPanel = cards[ j ].FindPanel( ( CardPanel x ) => x.FormatPanelId == formatPanelId );
                    CardPanel panelsToRecoverPanel = panelsToRecover[ cards[ j ].Id ];
                    // The stored panel's content is cloned, so the snapshot can be recovered again
                    // after a later redo and undo.
                    currentCardPanel.PanelContent = panelsToRecoverPanel.PanelContent.Clone() as IPanelContent;
                }
            }
		}

		/// <summary>
		/// Undo removes the graphic by name only.
		/// </summary>
		public static ICommand AddInlineGraphic( string name, string textureUri, Texture2D texture, Color tint, Vector2 scale, Vector2 offset )
		{
			InlineGraphicsManager graphicsManager = Core.Get<InlineGraphicsManager>();

			Action execute = () =>
			{
				graphicsManager.Add( name, textureUri, texture, tint, scale, offset );
			};
			Action undo = () =>
			{
				graphicsManager.Remove( name );
			};

			return new ClosureCommand( execute, undo );
		}

		public static ICommand EditInlineGraphic( string name, string textureUri, Texture2D texture, Color tint, Vector2 scale, Vector2 offset )
		{
			InlineGraphicsManager graphicsManager = Core.Get<InlineGraphicsManager>();

			// The prior values are read when the command is made; undo passes the old textureUri
			// together with the old texture.
			string lastTextureUri = graphicsManager.Get( name ).TextureUri;
			// Only the texture read uses null-conditional access, so a graphic without a sprite
			// gives undo a null texture; the other reads expect the graphic to exist.
			Texture2D lastTexture = graphicsManager.Get( name )?.Sprite?.texture;
			Color lastTint = graphicsManager.Get( name ).Tint;
			Vector2 lastScale = graphicsManager.Get( name ).Scale;
			Vector2 lastOffset = graphicsManager.Get( name ).Offset;

			Action execute = () =>
			{
				graphicsManager.Edit( name, textureUri, texture, tint, scale, offset );
			};
			Action undo = () =>
			{
				graphicsManager.Edit( name, lastTextureUri, lastTexture, lastTint, lastScale, lastOffset );
			};

			return new ClosureCommand( execute, undo );
		}

		public static ICommand RemoveInlineGraphic( string name )
		{
			InlineGraphicsManager graphicsManager = Core.Get<InlineGraphicsManager>();

			// The graphic object is kept from build time, and undo re-adds it from its name,
			// texture URI, sprite texture, tint, scale and offset.
			InlineGraphic graphic = graphicsManager.Get( name );

			Action execute = () =>
			{
				graphicsManager.Remove( name );
			};
			Action undo = () =>
			{
				if ( graphic != null )
				{
					graphicsManager.Add( graphic.Name, graphic.TextureUri, graphic.Sprite.texture, graphic.Tint, graphic.Scale, graphic.Offset );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo renames back with the names swapped.
		/// </summary>
		public static ICommand RenameInlineGraphic( string lastName, string newName )
		{
			InlineGraphicsManager graphicsManager = Core.Get<InlineGraphicsManager>();

			Action execute = () =>
			{
				graphicsManager.RenameInlineGraphic( lastName, newName );
			};
			Action undo = () =>
			{
				graphicsManager.RenameInlineGraphic( newName, lastName );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The tint is read at build time and restored by undo.
		/// </summary>
		public static ICommand ChangeInlineGraphicTint( string name, Color tint )
		{
			InlineGraphicsManager graphicsManager = Core.Get<InlineGraphicsManager>();
			Color lastTint = graphicsManager.Get( name ).Tint;

			Action execute = () =>
			{
				graphicsManager.ChangeTint( name, tint );
			};
			Action undo = () =>
			{
				graphicsManager.ChangeTint( name, lastTint );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Unlike most factories here, the old name is read inside execute, so undo restores the
		/// name the format had just before the latest execute.
		/// </summary>
		public static ICommand RenameFormat( Guid formatId, string name )
		{
			ProjectManager projectManager = Core.Get<ProjectManager>();

			string lastName = null;
			Action execute = () =>
			{
				lastName = projectManager.Formats.Find( x => x.Id == formatId ).Name;
				projectManager.RenameFormat( formatId, name );
			};
			Action undo = () =>
			{
				projectManager.RenameFormat( formatId, lastName );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The id is passed through as given; when omitted it is default(Guid), and how the manager
		/// handles that is up to NewFormat.
		/// </summary>
		public static ICommand NewFormat( string name, string description, Guid id = default( Guid ) )
		{
			ProjectManager projectManager = Core.Get<ProjectManager>();

			CardFormat newFormat = null;
			Action execute = () =>
			{
				newFormat = projectManager.NewFormat( name, description, id );
			};
			Action undo = () =>
			{
				projectManager.RemoveFormat( newFormat.Id );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The caller supplies newFormatId, so each execute, including a redo, duplicates under the
		/// same id.
		/// </summary>
		public static ICommand DuplicateFormat( Guid formatId, Guid newFormatId )
		{
			ProjectManager projectManager = Core.Get<ProjectManager>();
			CardFormat newFormat = null;
			Action execute = () =>
			{
				newFormat = projectManager.DuplicateFormat( formatId, newFormatId );
			};
			Action undo = () =>
			{
				projectManager.RemoveFormat( newFormat.Id );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The format object and its position are captured at build time, and undo reinserts that
		/// same object at its old index.
		/// </summary>
		public static ICommand RemoveFormat( Guid formatId )
		{
			ProjectManager projectManager = Core.Get<ProjectManager>();
			CardFormat format = projectManager.Formats.Find( x => x.Id == formatId );
			int index = projectManager.Formats.IndexOf( format );

			Action execute = () =>
			{
				projectManager.RemoveFormat( formatId );
			};
			Action undo = () =>
			{
				projectManager.InsertFormat( format, index );
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Undo steps back with Back instead of showing a stored previous screen.
		/// </summary>
		public static ICommand ShowScreen( ScreenType screen )
		{
			ScreenManager screenManager = Core.Get<ScreenManager>();
			Action execute = () =>
			{
				screenManager.ShowScreen( screen );
			};
			Action undo = () =>
			{
				screenManager.Back();
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// The screen current at build time is re-shown on undo, except Custom and the enum's
		/// default value, for which undo does nothing.
		/// </summary>
		public static ICommand Back()
		{
			ScreenManager screenManager = Core.Get<ScreenManager>();
			ScreenType lastScreen = screenManager.GetCurrentScreenType();
			Action execute = () =>
			{
				screenManager.Back();
			};
			Action undo = () =>
			{
				if ( lastScreen != ScreenType.Custom && lastScreen != default( ScreenType ) )
				{
					screenManager.ShowScreen( lastScreen );
				}
			};

			return new ClosureCommand( execute, undo );
		}

		/// <summary>
		/// Runs the commands in array order and undoes them in reverse, so each undo sees the state
		/// its own execute left; for A, B, C, undo runs C, B, A. An empty array gives a command
		/// that does nothing.
		/// </summary>
		public static ICommand GetGroupedCommand( params ICommand[] commands )
		{
			Action execute = () =>
			{
				for ( int i = 0; i < commands.Length; i++ )
				{
					commands[ i ].Execute();
				}
			};
			Action undo = () =>
			{
				for ( int i = commands.Length - 1; i >= 0; i-- )
				{
					commands[ i ].Undo();
				}
			};

			return new ClosureCommand( execute, undo );
		}
	}
}
