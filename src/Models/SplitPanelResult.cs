/*
 * Reports a split: the existing panel whose AnchorMax moved to the cut, and the panel created
 * beyond it.
 */
using UnityEngine;

namespace CardCreator.Models
{
    public class SplitPanelResult
    {
        #region Public properties

        /// <summary>
        /// Starts false; DelegateSplitToChild sets it when it had to create the panel that was cut.
        /// </summary>
        public bool IsSplittedPanelNew { get; set; }
        public FormatPanel SplittedPanel { get; private set; }
        public FormatPanel CreatedPanel { get; private set; }

        #endregion

        #region Constructors

        public SplitPanelResult(FormatPanel splittedPanel, FormatPanel createdPanel)
        {
            this.IsSplittedPanelNew = false;
            this.SplittedPanel = splittedPanel;
            this.CreatedPanel = createdPanel;
        }

        #endregion
    }
}
