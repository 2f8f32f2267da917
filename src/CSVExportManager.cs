using CardCreator.Logic;
using CardCreator.Models;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds the ability to export the entire project in csv format
/// </summary>
public class CSVExportManager : MonoBehaviour
{
    /// <summary>
    /// Cached instance of the card collection manager.
    /// </summary>
    private CollectionManager collectionManager;

    /// <summary>
    /// Cached instance of the project manager.
    /// </summary>
    private ProjectManager projectManager;

    /// <summary>
    /// Setup the CSVExportManager script.
    /// </summary>
    void Start()
    {
        collectionManager = Atto.Core.Get<CollectionManager>();
        projectManager = Atto.Core.Get<ProjectManager>();
    }

    /// <summary>
    /// Iterate over all cardsets, exporting each cardset as csv
    /// </summary>
    /// <returns>A csv object representing the entire project</returns>
    public CSV SaveCollectionDataToCSV() {
        // Rows are appended set by set: a header row per set, then one row per card, so the
        // importer can detect set boundaries.
        CSV entriesCollection = new CSV();

        CardCollection collection = collectionManager.CardCollection;
        for(int setIndex = 0; setIndex < collection.CardSetCount; setIndex++) {
            CardSet currentSet = collection.CardSetList[setIndex];

            // A set whose blueprint id matches no format yields null here, and
            // GetHeadersFromBlueprint would then fail on it.
            CardFormat currentBlueprint = 
                projectManager.Formats.Find(x => x.Id == currentSet.BlueprintId);

            string[] headers = GetHeadersFromBlueprint(currentBlueprint, setIndex);
            entriesCollection.AddEntry(headers);

            for(int cardIndex = 0; cardIndex < currentSet.CardList.Count; cardIndex++) {
                CardInfo currentCard = currentSet.CardList[cardIndex];

                List<string> entry = new List<string>();
                // The first column holds "#" plus the zero-based card index, e.g. "#0", "#1"; it
                // never starts with "Set", which keeps card rows apart from header rows.
                entry.Add("#"+cardIndex);
                entry.Add(currentCard.Amount.ToString());

                // get all fields in the card, skipping set and amount headers
                //
                // get the content of each header from the current card and populate a new entry
                for(int headerIndex = 2; headerIndex < headers.Length; headerIndex++) {
                    string fieldName = headers[headerIndex];
                    // Headers are the panel name or the panel id as text, so the lookup accepts
                    // either; if two panels share a name, GetPanel decides which one is taken.
                    Guid formatPanelId = currentBlueprint.GetPanel(x => 
                        x.PanelName == fieldName || x.Id.ToString() == fieldName).Id;
                        
                    CardPanel targetPanel=currentCard.FindPanel(x => x.FormatPanelId == formatPanelId);
                    // A card with no panel for this header gets an empty cell, so later values
                    // keep lining up with their headers.
                    if(targetPanel != null) {
                        string content = targetPanel.PanelContent.SerializeContent();
                        entry.Add(content);
                    }
                    else {
                        entry.Add(string.Empty);
                    }
                }
                entriesCollection.AddEntry(entry.ToArray());
            }
        }
        
        return entriesCollection;
    }

    /// <summary>
    /// Iterate over all entries in a csv object, reading set headers,
    /// cardinfo headers, and card data
    /// </summary>
    /// <param name="data"></param>
    public void LoadCSVDataIntoCollection(CSV data) {
        // load all keys from the first entry, use the first 2 keys to
        // determine the format for each cardset, and populate all cardsets
        // as the entries are read
        string[] headers = data.entries[0];
        // Stays null until the first "Set" row is read; a card row before any set header would
        // dereference it.
        CardFormat currentFormat = null;

        // Starts at -1 so the first "Set" row moves it to set 0.
        int currentSetIndex = -1;
        int currentCardIndex = 0;

        for(int entryIndex = 0; entryIndex < data.entries.Count; entryIndex++) {
            string[] currentEntry = data.entries[entryIndex];
            string entryHeader = currentEntry[0];

            // when the current entry header matches a set header, extract the blueprint
            // id ansd use it to load the blueprint and populate the headers from it
            if(entryHeader.StartsWith("Set")) {
                // Reset to -1 because the following card row increments it before use, giving card
                // 0.
                currentCardIndex = -1;
                currentSetIndex++;
                headers = currentEntry;

                string[] headerInfo = entryHeader.Split(':');
                // The header has the form "Set:name:id", so element 2 is the format id; a format
                // name containing ':' would move the id to a later element.
                string currentFormatId = headerInfo[2];
                currentFormat = projectManager.Formats.Find(x => 
                    x.Id.ToString() == currentFormatId);
            }
            else {
                
                // Cards are matched by their row order within the set, not by the "#n" label, so
                // the collection must already hold at least as many cards in the same order.
                currentCardIndex++;
                
                // iterate hrough each element in the entry and look for the matching
                // panel using the current header, and setting its value
                for(int headerIndex = 2; headerIndex < currentEntry.Length; headerIndex++) {
                    // Reads headers from the last "Set" row; a card row longer than that header
                    // row runs past the end of the headers array.
                    string currentElementLabel = headers[headerIndex];
                    string currentElementValue = currentEntry[headerIndex];

                    CardInfo targetCard = collectionManager.CardCollection.CardSetList[currentSetIndex].CardList[currentCardIndex];
                    Guid targetFormatPanelId = currentFormat.GetPanel(x => 
                        x.PanelName == currentElementLabel || x.Id.ToString() == currentElementLabel).Id;
                    
                    // Assumes every header resolves to a panel on the card; a missing panel makes
                    // FindPanel return null here.
                    targetCard.FindPanel(x => x.FormatPanelId == targetFormatPanelId)
                        .PanelContent.DeserializeContent(currentElementValue);

                }
            }
        }
    }

    /// <summary>
    /// Utility method to return an array of csv headers from a card format.
    /// </summary>
    /// <param name="format">The format to generate the headers from</param>
    /// <param name="setIndex">The index of the current cardset</param>
    /// <returns>An array of entries that will be the headers of the current cardset</returns>
    public string[] GetHeadersFromBlueprint(CardFormat format, int setIndex) {
        // fixed content headers to export the blueprint id and the amount of a specific card
        List<string> entry = new List<string>() { $"Set:{format.Name}:{format.Id}", "Amount" };

        // card headers fill be taken from the raw name of each panel with visual content, front layer first, then back
        for(int layerIndex = 0; layerIndex < format.LayerCount(CardSide.Front); layerIndex++) {
            var leaves = format.GetLayers(CardSide.Front)[layerIndex].FindSiblings(x => x.IsLeaf);
            for(int leaveIndex = 0; leaveIndex < leaves.Count; leaveIndex++) {
                var leaf = leaves[leaveIndex];
                
                //if a panel has a name, use it as field, else use the guid
                if(!string.IsNullOrEmpty(leaf.PanelName)) {
                    entry.Add(leaf.PanelName);
                }
                else {
                    entry.Add(leaf.Id.ToString());
                }
            }
        }
        // Back leaves come after front leaves, so the column order follows the layer order the
        // format returns for each side.
        for(int layerIndex = 0; layerIndex < format.LayerCount(CardSide.Back); layerIndex++) {
            var leaves = format.GetLayers(CardSide.Back)[layerIndex].FindSiblings(x => x.IsLeaf);
            for(int leaveIndex = 0; leaveIndex < leaves.Count; leaveIndex++) {
                var leaf = leaves[leaveIndex];

                //if a panel has a name, use it as field, else use the guid
                if(!string.IsNullOrEmpty(leaf.PanelName)) {
                    entry.Add(leaf.PanelName);
                }
                else {
                    entry.Add(leaf.Id.ToString());
                }
            }
        }

        return entry.ToArray();
    }
}
