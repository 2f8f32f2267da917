using Atto;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.UI
{
    /// <summary>Represents the graphical layer that contains all the <see cref="PanelController<T>"/>.</summary>
    public abstract class LayerController<PC, L, P> : MonoBehaviour
        where PC : PanelController<P>
        where L : CardCreator.Models.ILayer
        where P : CardCreator.Models.IPanel
    {
        #region PROTECTED_FIELDS

        /// <summary>The layer content of the controller.</summary>
        protected L layer;
        /// <summary>The list of panels that the controller has.</summary>
        protected List<PC> panels;
        /// <summary>The container of the panels.</summary>
        protected RectTransform panelsContainer;
        /// <summary>The <see cref="CanvasGroup"/> of the <see cref="panelsContainer"/>.</summary>
        protected CanvasGroup containerCanvasGroup;
        /// <summary>Is the current layer visible in scene?</summary>
        protected bool isVisible;
        /// <summary>Has the <see cref="InitializeAsAwake"/> method been called?</summary>
        private bool isInitializedAsAwake;

        #endregion


        /// <summary>Contains the logic to execute in <see cref="MonoBehaviour.Awake"/>.</summary>
        protected abstract void LoadAwakeData();


        /// <summary>Returns the relative value for the <see cref="RefreshPadding(float)"/> method.</summary>
        public abstract float GetRelativePadding();

        /// <summary>Initializes the visuals.</summary>
        protected abstract void LoadInitialData();

        /// <summary>Returns the prefab that represents the relative panel.</summary>
        protected abstract PC GetPanelControllerPrefab();

        /// <summary>Returns the back-to-front index of the specified <see cref="Models.FormatPanel"/>.</summary>
        protected abstract int GetIndexOf(P panel);


        /// <summary>The layer content of the controller.</summary>
        public L Layer { get { return layer; } }

        /// <summary>The list of panels that the controller has.</summary>
        public List<PC> Panels { get { return panels; } }

        /// <summary>The amount of panels that the controller has.</summary>
        public int PanelCount { get { return panels.Count; } }


        #region BEHAVIOUR_EVENTS

        /// <summary>
        /// Awake and Initialize can both run first, so the setup is guarded to run once whichever
        /// comes first.
        /// </summary>
        private void Awake() { InitializeAsAwake(); }

        #endregion

        #region PUBLIC_METHODS

        /// <summary>
        /// Initializes the layer controller with the given data.
        /// </summary>
        /// <param name="layer"></param>
        public void Initialize(L layer)
        {
            // Initialize may be called before Awake on a freshly instantiated object, so the panel
            // list must exist before anything is added.
            InitializeAsAwake();

            this.layer = layer;
            RectTransform rectTransform = GetComponent<RectTransform>();

            // The container must exist before SetVisible, which works on its canvas group.
            panelsContainer = rectTransform.CreateContainer("Panels Container");
            containerCanvasGroup = panelsContainer.gameObject.AddComponent<CanvasGroup>();

            // isVisible starts false, so this call always passes the guard and fades the new
            // container in.
            SetVisible(true);
            // Runs after the container exists, because subclasses add panels into it.
            LoadInitialData();
        }


        /// <summary>
        /// Adds a panel with the relative visuals andnecessary control logic.
        /// </summary>
        /// <returns>The newly added panel controller.</returns>
        public PC AddPanel(P panel)
        {
            PC panelController = CreatePanelController(panel);
            AddPanel(panelController);
            return panelController;
        }

        /// <summary>Adds the specified panel controller to the graphic layer.</summary>
        /// <param name="panelController">The panel controller.</param>
        public virtual void AddPanel(PC panelController)
        {
            // The sibling index comes from the panel's back-to-front order, so later panels draw
            // on top.
            int panelIndex = GetIndexOf(panelController.Panel);
            SetupPanelControllerTransform(panelController, panelsContainer, panelIndex);
            panels.Add(panelController);
        }

        /// <summary>
        /// Returns the <see cref="PanelController<T>"/> that represents the specified panel.
        /// </summary>
        /// <param name="panel">The panel of which to retrieve the graphical representation.</param>
        public PC GetPanel(P panel)
        {
            // Returns null when no controller holds an equal panel.
            PC panelController = default(PC);

            // The loop stops at the first match, so duplicates after it are ignored.
            for (int i = 0; panelController == null && i < panels.Count; i++)
            {
                if (panels[i].Panel.Equals(panel))
                    panelController = panels[i];
            }

            return panelController;
        }

        /// <summary>
        /// Removes the specified panel form this <see cref="LayerController"/> instance.
        /// </summary>
        /// <param name="panel">The <see cref="PanelController{T}"/> to remove.</param>
        /// <returns>If the removal was successful.</returns>
        public virtual bool RemovePanel(PC panel)
        {
            // The game object is destroyed even if the controller was not in the list; the result
            // only reports the list removal.
            bool panelRemoved = panels.Remove(panel);
            Destroy(panel.gameObject);
            return panelRemoved;
        }

        /// <summary>
        /// Applies to all the panels the specified padding
        /// </summary>
        /// <param name="absoluteValue">The absolute value of padding to apply to all the panels.</param>
        public virtual void RefreshPadding(float absoluteValue)
        {
            // The panels stretch to the container, so a size delta of 10 grows the area by 10
            // units on each axis around them.
            panelsContainer.sizeDelta = new Vector2(absoluteValue, absoluteValue);
        }

        /// <summary>
        /// Makes all the panels of this card face visible or hidden.
        /// </summary>
        public void SetVisible(bool value)
        {
            // Repeated calls with the same value do nothing, so no fade restarts.
            if (value != isVisible)
            {
                // Finishes any running fade first so two fades never fight over the alpha.
                DOTween.Complete(containerCanvasGroup);

                float alpha;

                if (value)
                {
                    alpha = 1;
                    // Input is switched at once while the alpha tweens over 0.3 seconds, so a
                    // fading-out layer already ignores clicks.
                    containerCanvasGroup.interactable = true;
                    containerCanvasGroup.blocksRaycasts = true;
                }
                else
                {
                    alpha = 0;
                    containerCanvasGroup.interactable = false;
                    containerCanvasGroup.blocksRaycasts = false;
                }

                containerCanvasGroup.DOFade(alpha, 0.3f);
                isVisible = value;
            }
        }

        #endregion

        #region PRIVATE_METHODS

        /// <summary>
        /// Calls the <see cref="LoadAwakeData"/>.
        /// </summary>
        private void InitializeAsAwake()
        {
            if (!isInitializedAsAwake)
            {
                panels = new List<PC>();
                LoadAwakeData();
                isInitializedAsAwake = true;
            }
        }

        /// <summary>
        /// Sets-up the given <see cref="PanelController<T>"/> instance visually.
        /// </summary>
        /// <param name="panelController">The panel controller instance to setup</param>
        /// <param name="parent">The new parent of the panel controller.</param>
        /// <param name="siblingIndex">The sibling index to apply.</param>
        protected void SetupPanelControllerTransform(PC panelController, Transform parent, int siblingIndex)
        {
            // Reparents controllers that were created elsewhere; sizes are reset after the move so
            // they fill the new parent.
            panelController.transform.SetParent(parent);
            RectTransform rectTransform = panelController.GetComponent<RectTransform>();

            rectTransform.localPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one;

            rectTransform.anchoredPosition = Vector2.zero;
            // A zero size delta with anchors from the panel makes the rect exactly span its anchor
            // area.
            rectTransform.sizeDelta = Vector2.zero;

            rectTransform.anchorMin = panelController.GetAnchorMin();
            rectTransform.anchorMax = panelController.GetAnchorMax();

            // Set last so earlier parenting does not overwrite the order.
            rectTransform.SetSiblingIndex(siblingIndex);
        }

        /// <summary>Initializes and positions a new <see cref="PanelController<T>"/> object as a child of this layer.</summary>
        private PC CreatePanelController(P panel)
        {
            // Instantiated straight into the container; AddPanel then reparents and orders it.
            PC panelController = Instantiate(GetPanelControllerPrefab(), panelsContainer);
            RectTransform rectTransform = panelController.GetComponent<RectTransform>();

            //Size the panel to fit the layer
            rectTransform.localPosition = Vector3.zero;
            rectTransform.localScale = Vector3.one;

            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = Vector2.zero;

            //Set controller's anchor to be relative to the parent's (this canvas) ones.
            panelController.Initialize(panel);

            return panelController;
        }

        #endregion


        /// <summary>
        /// Unlike SetVisible, this switches the whole object off at once with no fade.
        /// </summary>
        public virtual void SetLayerVisibility(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
