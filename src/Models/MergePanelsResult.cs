/*
 * Reports a merge: the panel that stays and the panels taken out of the tree.
 */
using UnityEngine;

namespace CardCreator.Models
{
    public class MergePanelsResult
    {
        #region Public properties

        public FormatPanel RemainingPanel { get; private set; }
        public FormatPanel[] RemovedPanels { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// params lets callers pass one removed panel or an array; FormatLayer passes one for root
        /// merges and one or two for nested ones.
        /// </summary>
        public MergePanelsResult(FormatPanel remainingPanel,
                                 params FormatPanel[] removedPanels)
        {
            this.RemainingPanel = remainingPanel;
            this.RemovedPanels = removedPanels;
        }

        #endregion
    }
}
