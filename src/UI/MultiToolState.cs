/*
 * Base class for the controller's states. Each state overrides only the enter/exit hooks and event
 * responders it needs, and the rest do nothing. The controller calls OnExit on the old state
 * before OnEnter on the new one and sends every panel and split handle event to the current state.
 * GetPointerZone sorts a pointer position over a panel into outside, border (split) or central
 * (select).
 */
using UnityEngine;

using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Logic;

namespace CardCreator.UI
{
    public abstract class MultiToolState
    {
        #region Members

        protected MultiToolController context;
        /// <summary>
        /// Fraction of the half-size used as the select range when the border would leave too
        /// little room.
        /// </summary>
        private static readonly float SelectArea = 0.5f;
        /// <summary>
        /// Width of the split border band, in the panel's local units, measured in from each edge.
        /// </summary>
        private static readonly float SplitBorderSize = 15.0f;

        protected enum PointerZone
        {
            OutOfBounds,
            Split,
            Select
        }

        #endregion

        #region Constructors

        public MultiToolState(MultiToolController context)
        {
            this.context = context;
        }

        #endregion

        #region State

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        #endregion

        #region Event responders

        public virtual void OnPointerEnterPanel(PointerEnterFormatPanelEvent eventData) { }
        public virtual void OnPointerOverPanel(PointerOverFormatPanelEvent eventData) { }
        public virtual void OnPointerClickPanel(ClickOnFormatPanelEvent eventData) { }
        public virtual void OnPointerExitPanel(PointerOutOfFormatPanelEvent eventData) { }
        public virtual void OnPointerEnterSplitHandle(PointerEnterSplitHandleEvent eventData) { }
        public virtual void OnPointerClickSplitHandle(PointerClickOnSplitHandleEvent eventData) { }
        public virtual void OnSplitHandleInitializePotentialDrag(SplitHandleInitializePotentialDragEvent eventData) { }
        public virtual void OnSplitHandleBeginDrag(SplitHandleBeginDragEvent eventData) { }
        public virtual void OnSplitHandleDrag(SplitHandleDragEvent eventData) { }
        public virtual void OnSplitHandleEndDrag(SplitHandleEndDragEvent eventData) { }
        public virtual void OnPointerExitSplitHandle(PointerExitSplitHandleEvent eventData) { }

        #endregion

        #region Helper methods

        /// <summary>
        /// Example: a 200x100 panel gives half sizes 100 and 50 and select range (85, 35). Both
        /// stay because 65 and 15 are not negative. A local point (50, 30) is Select and (90, 0) is
        /// Split. A 60x40 panel gives (15, 5), and both fall back to (15, 10).
        /// </summary>
        protected PointerZone GetPointerZone(Transform panelTransform, Vector2 pointerPosition)
        {
            PointerZone zone = PointerZone.OutOfBounds;
            RectTransform panelRectTransform = panelTransform as RectTransform;

            // Get the position in the panel's space
            Vector2 localPoint = panelRectTransform.InverseTransformPoint(pointerPosition);

            Rect panelRect = panelRectTransform.rect;

            // Check if pointer is in bounds
            if (panelRect.Contains(localPoint))
            {
                // OK we are over the panel, now just need to check wether we want to insert a component
                // or want to split it
                float toleranceDistance = 20.0f;

                float halfWidth = panelRect.width / 2.0f;
                float halfHeight = panelRect.height / 2.0f;

                Vector2 selectRange = new Vector2(halfWidth - SplitBorderSize, halfHeight - SplitBorderSize);

                // Make sure to always have a selectable area
                if (selectRange.x - toleranceDistance < 0.0f)
                {
                    selectRange.x = halfWidth * SelectArea;
                }

                if (selectRange.y - toleranceDistance < 0.0f)
                {
                    selectRange.y = halfHeight * SelectArea; 
                }

                // Strict comparisons mean a point exactly on the select boundary counts as Split.
                if (Mathf.Abs(localPoint.x) < selectRange.x && Mathf.Abs(localPoint.y) < selectRange.y)
                {
                    zone = PointerZone.Select;
                }
                else
                {
                    zone = PointerZone.Split;
                }
            }

            return zone;
        }
        #endregion
    }
}
