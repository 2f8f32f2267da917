using System.Collections.Generic;
using UnityEngine;
using CardCreator.Models;

namespace CardCreator.UI
{
    [CreateAssetMenu(
        menuName = "CardCreator/Catalogs/PanelContentController",
        fileName = "PanelContentController Catalog",
        order = 1000)]
    public class PanelContentControllerCatalog : ScriptableObject
    {
        [SerializeField]
        private List<PanelContentController> controllerList;

        //Used when instantiating the panel - we won't need to instantiate more than one content
        //at a time, even in the card collection
        public PanelContentController GetContentControllerPrefab(PanelType panelType)
        {
            return controllerList.Find(x => x.PanelType == panelType);
        }
    }
}
