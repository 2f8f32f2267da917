/*
 * Holds workspace view settings. The zoom starts at 170 and, when a collection list controller
 * exists in the scene, takes its current card size instead.
 */
using CardCreator.Models;
using CardCreator.UI;
using CardCreator.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using UnityEngine;

public class WorkspaceSettings
{
    public float CardCollectionZoom { get; set; }

    public WorkspaceSettings()
    {
        CardCollectionZoom = 170;

        var collectionController = UnityEngine.Object.FindObjectOfType<CollectionListController>();
        if (collectionController != null)
            CardCollectionZoom = collectionController.GetCurrentCardSize();
    }
}
