/*
 * Holds the open card collection and is where its card sets, cards and panels get changed. Each
 * public editing call looks up its target by Guid, changes the model, and then triggers a matching
 * event on its own EventSystem. Listeners therefore see the state after the change. In the other
 * direction, the constructor subscribes to format change events on the FormatManager. The handlers
 * for those events rewrite the layers and panels of every card whose set uses the changed format,
 * so cards keep the layout of their format.
 */
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.Logic
{
    public class CollectionManager
    {
        /// <summary>
        /// Source of the format change events that the handlers near the end of the class listen
        /// to; it is fetched once, in the constructor.
        /// </summary>
        private FormatManager formatManager;
        /// <summary>
        /// Backing field for the ProjectManager property below; other code reads it only through
        /// that property, so it is resolved on first use.
        /// </summary>
        private ProjectManager projectManager;

        /// <summary>
        /// Carries the collection change events raised by this class; other code subscribes through
        /// the Events property.
        /// </summary>
        private EventSystem events;
        public EventSystem Events => events;

        private CardCollection cardCollection;
        public CardCollection CardCollection => cardCollection;

        private ProjectManager ProjectManager
        {
            get
            {
                if (projectManager == null)
                    projectManager = Atto.Core.Get<ProjectManager>();
                return projectManager;
            }
        }

        /// <summary>
        /// Reset runs before SubscribeEvents, so a non-null empty collection already exists when
        /// any format handler can be called. Without it, the handlers would dereference a null
        /// cardCollection.
        /// </summary>
        public CollectionManager()
        {
            formatManager = Atto.Core.Get<FormatManager>();

            events = new EventSystem(false);
            Reset();
            SubscribeEvents();
        }

        /// <summary>
        /// Replaces the whole collection reference rather than merging into it, then announces it.
        /// Listeners are expected to rebuild from the NewCardCollectionEvent, because no per-set or
        /// per-card events are raised for the new content.
        /// </summary>
        public void Initialize(CardCollection cardCollection)
        {
            this.cardCollection = cardCollection;
            events.TriggerEvent(new NewCardCollectionEvent(cardCollection));
        }

        public void Reset()
        {
            NewCollection();
        }

        public void NewCollection()
        {
            Initialize(new CardCollection());
        }

        /// <summary>
        /// New sets are appended, so the event index is the last position, Count - 1. The starting
        /// card is added afterwards, so listeners get the new-set event first and then an add-card
        /// event for that set.
        /// </summary>
        public CardSet AddCardSet(string name, Guid formatId)
        {
            var addedCardSet = cardCollection.AddCardSet(name, formatId);
            events.TriggerEvent(new CardCollectionNewCardSetEvent(addedCardSet, cardCollection.CardSetList.Count - 1));
            AddCard(addedCardSet.Id);
            return addedCardSet;
        }

        /// <summary>
        /// Same as AddCardSet, but the set goes to the given index, and that index is reported in
        /// the event.
        /// </summary>
        public CardSet InsertCardSet(string name, Guid formatId, int index)
        {
            var addedCardSet = cardCollection.InsertCardSet(name, formatId, index);
            events.TriggerEvent(new CardCollectionNewCardSetEvent(addedCardSet, index));
            AddCard(addedCardSet.Id);
            return addedCardSet;
        }

        /// <summary>
        /// The copy is inserted directly after the original, so a set at index 2 is duplicated to
        /// index 3. It uses the CardSet overload of InsertCardSet, which adds no starting card, so
        /// the copy keeps only the cards CloneCardSet gives it. Returns null and raises nothing
        /// when no set has the id.
        /// </summary>
        public CardSet DuplicateCardSet(Guid cardSetId)
        {
            CardSet duplicatedCardSet = null;

            var cardSetToDuplicate = cardCollection.CardSetList.Find(x => x.Id == cardSetId);

            if (cardSetToDuplicate != null)
            {
                duplicatedCardSet = cardSetToDuplicate.CloneCardSet();
                var index = cardCollection.CardSetList.FindIndex(x => x.Id == cardSetId);
                InsertCardSet(duplicatedCardSet, index + 1);
            }

            return duplicatedCardSet;
        }

        /// <summary>
        /// Inserts an existing CardSet object as it is. Unlike the name-based overload, it creates
        /// no card.
        /// </summary>
        public void InsertCardSet(CardSet cardSet, int index)
        {
            cardCollection.InsertCardSet(cardSet, index);
            events.TriggerEvent(new CardCollectionNewCardSetEvent(cardSet, index));
        }

        public void RemoveCardSet(Guid cardSetId)
        {
            var cardSetToRemove = cardCollection.CardSetList.Find(x => x.Id == cardSetId);
            if (cardSetToRemove != null)
            {
                cardCollection.CardSetList.Remove(cardSetToRemove);
                events.TriggerEvent(new CardCollectionRemoveCardSetEvent(cardSetToRemove));
            }
        }

        /// <summary>
        /// The old name is captured before it is overwritten, so the event can carry both names.
        /// </summary>
        public void RenameCardSet(Guid cardSetId, string name)
        {
            var cardSetToRename = cardCollection.CardSetList.Find(x => x.Id == cardSetId);
            if (cardSetToRename != null)
            {
                var previousName = cardSetToRename.Name;
                cardSetToRename.Name = name;
                events.TriggerEvent(new CardCollectionRenameCardSetEvent(cardSetToRename, previousName, name));
            }
        }

        /// <summary>
        /// Each new card is built from its set's Id and BlueprintId and then initialised before it
        /// joins the list. It is always appended, so the event index is Count - 1 after the add.
        /// Returns null when the set is not found.
        /// </summary>
        public CardInfo AddCard(Guid cardSetId)
        {
            CardInfo cardInfo = null;
            var cardSet = cardCollection.FindCardSet(x => x.Id == cardSetId);
            if (cardSet != null)
            {
                cardInfo = new CardInfo(cardSet.Id, cardSet.BlueprintId);
                cardInfo.InitializeCard();
                cardSet.CardList.Add(cardInfo);
                events.TriggerEvent(new CardCollectionAddCardEvent(cardInfo, cardSet.CardList.Count - 1));
            }

            return cardInfo;
        }

        public void InsertCard(Guid cardSetId, CardInfo card, int index)
        {
            var cardSet = cardCollection.FindCardSet(x => x.Id == cardSetId);
            if (cardSet != null)
            {
                cardSet.CardList.Insert(index, card);
                events.TriggerEvent(new CardCollectionAddCardEvent(card, index));
            }
        }

        /// <summary>
        /// The card is removed first, so newIndex refers to the list without it. For example,
        /// moving a in [a, b, c] to 2 gives [b, c, a]. Unknown sets or cards are ignored and raise
        /// nothing.
        /// </summary>
        public void MoveCard(Guid cardSetId, CardInfo card, int newIndex)
        {
            var cardSet = cardCollection.FindCardSet(x => x.Id == cardSetId);

            if (cardSet != null && cardSet.CardList.Contains(card))
            {
                cardSet.CardList.Remove(card);
                cardSet.CardList.Insert(newIndex, card);
                events.TriggerEvent(new CardCollectionMoveCardEvent(card, newIndex));
            }
        }

        /// <summary>
        /// The clone goes to the same set, directly after the original. For example, duplicating
        /// the card at index 1 inserts the copy at 2, and the event reports 2.
        /// </summary>
        public CardInfo DuplicateCard(Guid cardId)
        {
            CardInfo duplicatedCard = null;

            var cardToDuplicate = cardCollection.FindCard(x => x.Id == cardId);

            if (cardToDuplicate != null)
            {
                duplicatedCard = cardToDuplicate.CloneCard();
                var cardSetToAddTo = cardCollection.FindCardSet(x => x.Id == cardToDuplicate.CardSetId);
                var indexToAdd = cardSetToAddTo.CardList.IndexOf(cardToDuplicate);

                cardSetToAddTo.CardList.Insert(indexToAdd + 1, duplicatedCard);
                events.TriggerEvent(new CardCollectionAddCardEvent(duplicatedCard, indexToAdd + 1));
            }

            return duplicatedCard;
        }

        public void RemoveCard(CardInfo cardInfo)
        {
            var cardSet = cardCollection.FindCardSet(x => x.Id == cardInfo.CardSetId);
            if (cardSet != null)
            {
                cardSet.CardList.Remove(cardInfo);
                events.TriggerEvent(new CardCollectionRemoveCardEvent(cardInfo));
            }
        }

        /// <summary>
        /// The owning card is looked up by panel id only so the event can name it.
        /// </summary>
        public void SetPanelEnabled(Guid panelId, bool value)
        {
            var panel = cardCollection.FindPanel(x => x.Id == panelId);
            if (panel != null)
            {
                panel.IsEnabled = value;
                var cardInfo = cardCollection.FindCardByPanel(x => x.Id == panelId);
                events.TriggerEvent(new CardCollectionPanelSetEnabledEvent(cardInfo, panel, value));
            }
        }

        public void SetPanelPadding(Guid panelId, Padding padding)
        {
            var panel = cardCollection.FindPanel(x => x.Id == panelId);
            if (panel != null)
            {
                // The previous padding is read before the new value is written, so the event can
                // carry both values.
                var previousPadding = panel.Padding.Value;
                panel.Padding.Value = padding;

                var cardInfo = cardCollection.FindCardByPanel(x => x.Id == panelId);
                events.TriggerEvent(new CardCollectionChangePanelPaddingEvent(cardInfo, panel, previousPadding, padding));
            }
        }

        /// <summary>
        /// A rotation equal to the format panel's own rotation is stored as None, so the card panel
        /// keeps only an override of the format. For example, with a format rotation of R,
        /// requesting R stores None, while any other value is stored as given. The event still
        /// reports the requested rotation, not the stored value.
        /// </summary>
        public void SetPanelRotation(Guid panelId, PanelRotationType rotation)
        {
            var panel = cardCollection.FindPanel(x => x.Id == panelId);
            if (panel != null)
            {
                var card = cardCollection.FindCardByPanel(x => x.Id == panelId);
                var formatPanel = ProjectManager.Formats.Find(x => x.Id == card.FormatId).GetPanel(panel.FormatPanelId);
                var previousRotation = panel.Rotation;
                if (rotation == formatPanel.Rotation)
                    panel.Rotation = PanelRotationType.None;
                else
                    panel.Rotation = rotation;

                events.TriggerEvent(new CardCollectionChangePanelRotationEvent(card, panel, previousRotation, rotation));
            }
        }

        /// <summary>
        /// The content is cloned before the updater runs, so the event carries a snapshot of the
        /// old content next to the updated one. The direct cast requires T to match the panel's
        /// actual content type; otherwise an InvalidCastException is thrown before the event is
        /// raised.
        /// </summary>
        public void UpdatePanelContent<T>(Guid panelId, Action<T> contentUpdater) where T : IPanelContent
        {
            var panel = cardCollection.FindPanel(x => x.Id == panelId);
            if (panel != null)
            {
                var previousContent = panel.PanelContent.Clone() as IPanelContent;
                contentUpdater.Invoke((T)panel.PanelContent);
                var cardInfo = cardCollection.FindCardByPanel(x => x.Id == panelId);
                events.TriggerEvent(new CardPanelUpdateContentEvent(cardInfo, panel, previousContent, panel.PanelContent));
            }
        }

        /// <summary>
        /// Pasting only happens when both cards share a format. The target is replaced in place by
        /// a clone of the given card, at the same index. The clone then takes over the target's id
        /// and set, so lookups by the old card id now resolve to the pasted card. The event carries
        /// the replaced target and the pasted card.
        /// </summary>
        public void PasteCard(Guid targetId, CardInfo cardInfo)
        {
            var target = cardCollection.FindCard(x => x.Id == targetId);
            if (target.FormatId == cardInfo.FormatId)
            {
                var cardSetContainingTarget = cardCollection.FindCardSet(x => x.Id == target.CardSetId);
                var indexOfTarget = cardSetContainingTarget.CardList.FindIndex(x => x.Id == target.Id);
                var pastedCard = cardInfo.Clone() as CardInfo;
                cardSetContainingTarget.CardList.RemoveAt(indexOfTarget);
                cardSetContainingTarget.CardList.Insert(indexOfTarget, pastedCard);
                pastedCard.ReplaceId(targetId);
                pastedCard.ReplaceCardSet(target.CardSetId);

                events.TriggerEvent(new CardCollectionPasteCardEvent(cardSetContainingTarget, target, pastedCard));
            }
        }

        public void UpdateCardAmount(Guid cardId, int amount)
        {
            var card = cardCollection.FindCard(x => x.Id == cardId);
            if (card != null)
            {
                var prevAmount = card.Amount;
                card.Amount = amount;
                events.TriggerEvent(new CardCollectionUpdateAmountEvent(card, prevAmount, amount));
            }
        }

        /// <summary>
        /// Returns the card's 1-based position counted across all sets in order. For example, with
        /// sets of 3 and 2 cards, the second card of the second set gives 3 + 2 = 5. If no card has
        /// the id, the loops run to the end and the total card count is returned; an empty
        /// collection gives 0.
        /// </summary>
        public int GetCollectionNumber(Guid cardId)
        {
            int checkingNumber = 0;
            bool cardFound = false;
            var sets = cardCollection.CardSetList;
            for (int i = 0; !cardFound && i < sets.Count; i++)
            {
                var cards = sets[i].CardList;
                for (int j = 0; !cardFound && j < cards.Count; j++)
                {
                    if (cardId == cards[j].Id)
                    {
                        cardFound = true;
                    }

                    checkingNumber++;
                }
            }

            return checkingNumber;
        }

        /// <summary>
        /// The name comes from the card panel bound to the format's MainPanelId. An empty string is
        /// returned when the card, its format, a main panel id or that panel is missing.
        /// </summary>
        public string GetCardName(Guid cardId)
        {
            string name = "";
            var card = cardCollection.FindCard(x => x.Id == cardId);
            var cardFormat = card != null ? ProjectManager.Formats.Find(x => x.Id == card.FormatId) : null;
            if (card != null && cardFormat != null && cardFormat.MainPanelId != Guid.Empty)
            {
                var namePanel = card.FindPanel(x => x.FormatPanelId == cardFormat.MainPanelId);
                if (namePanel != null)
                    name = namePanel.PanelContent.CardName;
            }

            return name;
        }

        /// <summary>
        /// Index 0 asks for -1, which MoveCardSet clamps back to 0, so the first set stays put and
        /// no event fires. MoveCardSetDown behaves the same way on the last set.
        /// </summary>
        public void MoveCardSetUp(CardSet cardSet)
        {
            var originalIndex = cardCollection.CardSetList.IndexOf(cardSet);
            MoveCardSet(cardSet, originalIndex - 1);
        }

        public void MoveCardSetDown(CardSet cardSet)
        {
            var originalIndex = cardCollection.CardSetList.IndexOf(cardSet);
            MoveCardSet(cardSet, originalIndex + 1);
        }

        /// <summary>
        /// The target index is clamped to the list's range, and no event is raised when the clamped
        /// index equals the current one. The set is removed before being inserted, so the index
        /// refers to the list without it.
        /// </summary>
        public void MoveCardSet(CardSet cardSet, int index)
        {
            var originalIndex = cardCollection.CardSetList.IndexOf(cardSet);
            var newIndex = Mathf.Clamp(index, 0, cardCollection.CardSetList.Count - 1);
            if (originalIndex != newIndex)
            {
                var cardSetList = cardCollection.CardSetList;
                cardSetList.Remove(cardSet);
                cardSetList.Insert(newIndex, cardSet);
                events.TriggerEvent(new CardCollectionMoveCardSetEvent(cardSet, newIndex));
            }
        }

        /// <summary>
        /// Every card in sets built from the changed format gets a layer generated from the
        /// format's panels for that layer. The layer is inserted at the same side and index as in
        /// the format, which keeps card layers in step with the format's layer order.
        /// </summary>
        private void OnNewLayerEvent(IEventData eventData)
        {
            var layerEvent = eventData as NewFormatLayerEvent;
            var cardSets = cardCollection.CardSetList.FindAll(x => x.BlueprintId == layerEvent.CardFormat.Id);

            for (int i = 0; i < cardSets.Count; i++)
            {
                var panels = ProjectManager.Formats.Find(x => x.Id == layerEvent.CardFormat.Id).GetLayerPanelsList().Find(x => x.Layer.Id == layerEvent.Layer.Id).Panels;
                for (int j = 0; j < cardSets[i].CardList.Count; j++)
                {
                    cardSets[i].CardList[j].InsertLayer(layerEvent.CardSide, layerEvent.LayerIndex, CollectionManagerUtils.GenerateCardLayer(layerEvent.Layer, panels));
                }
            }
        }

        /// <summary>
        /// Removes the layer at the event's index from each matching card. This relies on every
        /// card holding its layers in the same order as the format.
        /// </summary>
        private void OnRemoveLayerEvent(IEventData eventData)
        {
            var layerEvent = eventData as FormatLayerRemoveEvent;
            var cardSets = cardCollection.CardSetList.FindAll(x => x.BlueprintId == layerEvent.CardFormat.Id);

            for (int i = 0; i < cardSets.Count; i++)
            {
                for (int j = 0; j < cardSets[i].CardList.Count; j++)
                {
                    cardSets[i].CardList[j].RemoveLayerAt(layerEvent.CardSide, layerEvent.LayerIndex);
                }
            }
        }

        /// <summary>
        /// The layer is found by its format layer id, removed, and reinserted, so Index refers to
        /// the list without it. For example, moving L0 in [L0, L1, L2] to 2 gives [L1, L2, L0].
        /// </summary>
        private void OnLayerChangeIndexEvent(IEventData eventData)
        {
            var layerEvent = eventData as FormatLayerChangeIndexEvent;
            var cardSets = cardCollection.CardSetList.FindAll(x => x.BlueprintId == layerEvent.Format.Id);

            for (int i = 0; i < cardSets.Count; i++)
            {
                for (int j = 0; j < cardSets[i].CardList.Count; j++)
                {
                    var layers = cardSets[i].CardList[j].GetLayers(layerEvent.CardSide);
                    var layer = layers.Find(x => x.FormatLayerId == layerEvent.Layer.Id);
                    layers.Remove(layer);
                    layers.Insert(layerEvent.Index, layer);
                }
            }
        }

        /// <summary>
        /// The content of each matching panel is replaced by a fresh object of the new content
        /// format. Whatever the panel held before is not carried over.
        /// </summary>
        private void OnPanelChangeContentTypeEvent(IEventData eventData)
        {
            var panelEvent = eventData as FormatPanelChangeContentEvent;
            var cardSets = cardCollection.CardSetList.FindAll(x => x.BlueprintId == panelEvent.CardFormat.Id);
            for (int i = 0; i < cardSets.Count; i++)
            {
                for (int j = 0; j < cardSets[i].CardList.Count; j++)
                {
                    var panel = cardSets[i].CardList[j].FindPanel(x => x.FormatPanelId == panelEvent.Panel.Id);
                    if (panel != null)
                    {
                        panel.PanelContent = PanelContentFactory.CreatePanelContent(panelEvent.NewContentFormat);
                    }
                }
            }
        }

        /// <summary>
        /// The layer and panel positions are read from the first card of each set and applied to
        /// every card. This relies on every card in the set sharing one layer and panel layout;
        /// sets without cards have nothing to update.
        /// </summary>
        private void OnPanelSplitEvent(IEventData eventData)
        {
            var splitEvent = eventData as PanelSplitEvent;
            var cardSets = cardCollection.CardSetList.FindAll(x => x.BlueprintId == splitEvent.CardFormat.Id && x.CardList.Count > 0);
            for (int i = 0; i < cardSets.Count; i++)
            {
                var presentPanelId = splitEvent.SplittedPanel.Id;
                var layerIndex = cardSets[i].CardList[0].GetLayers(splitEvent.CardSide).FindIndex(x => x.FindPanel(y => y.FormatPanelId == presentPanelId) != null);
                var panelIndex = cardSets[i].CardList[0].GetLayers(splitEvent.CardSide)[layerIndex].Panels.FindIndex(x => x.FormatPanelId == presentPanelId);

                for (int j = 0; j < cardSets[i].CardList.Count; j++)
                {
                    var layer = cardSets[i].CardList[j].GetLayers(splitEvent.CardSide)[layerIndex];

                    CardPanel firstPanel, secondPanel;

                    // When the split panel does not keep its own identity, it is swapped at the
                    // same position for a new panel with the first half's id, and its values are
                    // carried over. Otherwise the existing panel stays as the first half.
                    if (splitEvent.SplittedPanel != splitEvent.FirstPanel)
                    {
                        var oldPanel = cardSets[i].CardList[j].FindPanel(x => x.FormatPanelId == splitEvent.SplittedPanel.Id);
                        layer.Panels.RemoveAt(panelIndex);
                        firstPanel = CollectionManagerUtils.CreatePanel(splitEvent.FirstPanel.Id, splitEvent.FirstPanel.PanelContentFormat);
                        CopyPanelValues(oldPanel, firstPanel);
                        layer.Panels.Insert(panelIndex, firstPanel);
                    }
                    else
                    {
                        firstPanel = cardSets[i].CardList[j].FindPanel(x => x.FormatPanelId == splitEvent.SplittedPanel.Id);
                    }

                    // The second half is inserted right after the first and starts with the first
                    // half's values. For example, splitting P in [P, Q] into P1 and P2 gives [P1,
                    // P2, Q].
                    secondPanel = CollectionManagerUtils.CreatePanel(splitEvent.SecondPanel.Id, splitEvent.SecondPanel.PanelContentFormat);
                    CopyPanelValues(firstPanel, secondPanel);
                    layer.Panels.Insert(panelIndex + 1, secondPanel);
                }
            }
        }

        /// <summary>
        /// The position is read from the first card and applied to every card, as in
        /// OnPanelSplitEvent. The removed panels are taken out one by one at the same index, which
        /// relies on them sitting next to each other in the layer, starting with RemovedPanels[0].
        /// </summary>
        private void OnMergePanelsEvent(IEventData eventData)
        {
            var mergeEvent = eventData as PanelMergeEvent;
            var cardSets = cardCollection.CardSetList.FindAll(x => x.BlueprintId == mergeEvent.CardFormat.Id && x.CardList.Count > 0);
            for (int i = 0; i < cardSets.Count; i++)
            {
                var presentPanelId = mergeEvent.RemovedPanels[0].Id;
                var layerIndex = cardSets[i].CardList[0].GetLayers(mergeEvent.CardSide).FindIndex(x => x.FindPanel(y => y.FormatPanelId == presentPanelId) != null);
                var panelIndex = cardSets[i].CardList[0].GetLayers(mergeEvent.CardSide)[layerIndex].Panels.FindIndex(x => x.FormatPanelId == presentPanelId);

                for (int j = 0; j < cardSets[i].CardList.Count; j++)
                {
                    var layer = cardSets[i].CardList[j].GetLayers(mergeEvent.CardSide)[layerIndex];

                    for (int k = 0; k < mergeEvent.RemovedPanels.Length; k++)
                    {
                        layer.Panels.RemoveAt(panelIndex);
                    }

                    // A new panel for the remaining format panel is inserted only when more than
                    // one panel was removed. It is created fresh, with no values copied from the
                    // removed panels. For example, removing [B, C] from [A, B, C, D] gives [A, R,
                    // D], while removing a single panel just drops it.
                    if (mergeEvent.RemovedPanels.Length > 1)
                    {
                        layer.Panels.Insert(panelIndex, CollectionManagerUtils.CreatePanel(mergeEvent.RemainingPanel.Id, mergeEvent.RemainingPanel.PanelContentFormat));
                    }
                }
            }
        }

        /// <summary>
        /// Each handler is registered for one event type on the FormatManager's event system, and
        /// the handlers cast the event data to that type.
        /// </summary>
        private void SubscribeEvents()
        {
            formatManager.Events.AddListener(OnNewLayerEvent, NewFormatLayerEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnRemoveLayerEvent, FormatLayerRemoveEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnLayerChangeIndexEvent, FormatLayerChangeIndexEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelChangeContentTypeEvent, FormatPanelChangeContentEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnPanelSplitEvent, PanelSplitEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnMergePanelsEvent, PanelMergeEvent.EVENT_TYPE);
        }

        /// <summary>
        /// Carries over the enabled flag, padding, rotation and content. Padding is assigned the
        /// result of Copy() and content the result of Clone(), rather than the original panel's
        /// objects.
        /// </summary>
        private void CopyPanelValues(CardPanel original, CardPanel copy)
        {
            copy.IsEnabled = original.IsEnabled;
            copy.Padding = original.Padding.Copy();
            copy.Rotation = original.Rotation;
            copy.PanelContent = original.PanelContent.Clone() as IPanelContent;
        }
    }
}
