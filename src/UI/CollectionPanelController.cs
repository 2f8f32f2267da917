/*
 * Shows one card panel in the collection. It resolves the panel's FormatPanel and instantiates a
 * content controller from the catalog, chosen by panel type. Outline and highlight overlays come
 * from pools and fade in and out with DOTween. Pointer and selection input is only re-raised as
 * collection-specific events on the panel's event system. Anchors come from the format's render
 * anchors, except that -1,-1 falls back to split-mode anchors from PanelTransformHelper, which the
 * card controller's split spacing also relies on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using MaterialUI;

namespace CardCreator.UI
{
    public class CollectionPanelController : PanelController<CardPanel>
    {
        #region INSPECTOR VARIABLES
        [Header("Collection Panel Prefabs")]
        [SerializeField]
        private PanelContentControllerCatalog panelCatalog;
        [SerializeField]
        private Image highlightImagePrefab;
        [SerializeField]
        private Image dashedOutlinePrefab;
        #endregion
        #region FIELDS
        /// <summary>
        /// Set in SetPanel; Initialize, RefreshContent, the anchor getters and IsPanelVisible all
        /// read it.
        /// </summary>
        private FormatPanel formatPanel;
        private PanelContentController contentController;
        private Image highlightImage;
        private Image dashedOutlineImage;
        private CanvasGroup canvasGroup;
        #endregion

        //
        // SPECIAL METHODS -----------------------
        //
        private void OnDestroy()
        {
            // Overlays that are still shown are handed back with Recycle when the panel is
            // destroyed.
            if (highlightImage != null)
            {
                highlightImage.Recycle();
            }

            if (dashedOutlineImage != null)
            {
                dashedOutlineImage.Recycle();
            }
        }

        public void Outline(bool status, Color color)
        {
            if (status)
            {
                // Created on the first show and reused by later calls until a fade-out recycles
                // it.
                if (dashedOutlineImage == null)
                {
                    dashedOutlineImage = dashedOutlinePrefab.Spawn(ownContentContainer);
                    RectTransform outlineTransform = dashedOutlineImage.GetComponent<RectTransform>();
                    outlineTransform.localScale = Vector3.one;
                    outlineTransform.offsetMin = Vector2.zero;
                    outlineTransform.offsetMax = Vector2.zero;
                }

                // Killing the image's tweens stops a pending fade-out, so its OnComplete does not
                // recycle the image that is being shown again.
                DOTween.Kill(dashedOutlineImage);
                // Starts fully transparent in the requested colour and fades to the requested
                // alpha over 0.3 seconds.
                dashedOutlineImage.color = new Color(color.r, color.g, color.b, 0);
                dashedOutlineImage.DOFade(color.a, 0.3f);
            }
            else if (dashedOutlineImage != null)
            {
                DOTween.Kill(dashedOutlineImage);
                // Recycled and cleared only after the fade ends; a show call before then kills
                // this tween and keeps the image.
                dashedOutlineImage.DOFade(0, 0.3f).OnComplete(() =>
                {
                    dashedOutlineImage.Recycle();
                    dashedOutlineImage = null;
                });
            }
        }

        public void Highlight(bool status, Color color)
        {
            if (status)
            {
                if (highlightImage == null)
                {
                    highlightImage = highlightImagePrefab.Spawn(ownContentContainer);
                    RectTransform highlightTransform = highlightImage.GetComponent<RectTransform>();
                    // Moved to the first sibling so it draws behind the panel content.
                    highlightTransform.SetAsFirstSibling();
                    highlightTransform.localScale = Vector3.one;
                    // Extends 27 units past each edge of the content container.
                    highlightTransform.offsetMin = new Vector2(-27, -27);
                    highlightTransform.offsetMax = new Vector2(27, 27);
                }

                DOTween.Kill(highlightImage);
                highlightImage.color = new Color(color.r, color.g, color.b, 0);
                highlightImage.DOFade(color.a, 0.3f);
            }
            else if (highlightImage != null)
            {
                DOTween.Kill(highlightImage);
                highlightImage.DOFade(0, 0.3f).OnComplete(() =>
                {
                    highlightImage.Recycle();
                    highlightImage = null;
                });
            }
        }

        public override void Initialize(CardPanel panel)
        {
            base.Initialize(panel);
            // Must come before the rest, because every later step reads formatPanel.
            SetPanel(panel);

            // Any previous content is removed before the content controller for this panel type is
            // instantiated.
            contentContainer.ClearChildren();
            PanelContentController prefab = panelCatalog.GetContentControllerPrefab(panel.PanelContent.PanelType);
            contentController = Instantiate(prefab, contentContainer);
            RectTransform adoptedContainer = contentController.transform as RectTransform;
            adoptedContainer.localScale = Vector3.one;
            adoptedContainer.anchoredPosition = Vector3.zero;
            adoptedContainer.sizeDelta = Vector3.zero;

            contentController.Initialize(this, panel, formatPanel, panel.PanelContent, formatPanel.PanelContentFormat);
            RefreshContent();

            RefreshPanelMaterial(formatPanel.PanelMaterial);

            canvasGroup = gameObject.GetAddComponent<CanvasGroup>();
            // Locked panels do not block raycasts, so pointer input passes through them.
            canvasGroup.blocksRaycasts = !formatPanel.IsLocked;
            // A locked panel is shown even when disabled; duration 0 applies the state at once.
            SetContentVisibility(panel.IsEnabled || formatPanel.IsLocked, 0);
        }

        public void RefreshContent()
        {
            contentController.Refresh(this, panel.PanelContent, formatPanel.PanelContentFormat);
        }

        public override Vector2 GetAnchorMax()
        {
            Vector2 anchorMax = formatPanel.AnchorMaxRender;
            // -1,-1 is treated as "no explicit anchor" and replaced by the split-mode value.
            if (anchorMax == -Vector2.one)
            {
                anchorMax = PanelTransformHelper.GetSplitModeAnchorMax(formatPanel);
            }

            return anchorMax;
        }

        public override Vector2 GetAnchorMin()
        {
            Vector2 anchorMin = formatPanel.AnchorMinRender;
            if (anchorMin == -Vector2.one)
            {
                anchorMin = PanelTransformHelper.GetSplitModeAnchorMin(formatPanel);
            }

            return anchorMin;
        }

        protected override void LoadAwakeData()
        {
            // Each Awake asks for a pool of two images per overlay prefab.
            highlightImagePrefab.CreatePool(2);
            dashedOutlinePrefab.CreatePool(2);
        }

        protected override void SetPanel(CardPanel panel)
        {
            ProjectManager projectManager = Core.Get<ProjectManager>();
            formatPanel = projectManager.FindFormatPanel(x => x.Id == panel.FormatPanelId);
        }

        #region HANDLERS ---------------------------------------------------------------------
        protected override void ProcessOnPointerEnterEvent(PointerEventData eventData)
        {
            events.TriggerEvent(new CollectionPanelPointerEnterEvent(this, eventData));
        }

        protected override void ProcessOnPointerExitEvent(PointerEventData eventData)
        {
            events.TriggerEvent(new CollectionPanelPointerExitEvent(this, eventData));
        }

        protected override void ProcessOnPointerClickEvent(PointerEventData eventData)
        {
            events.TriggerEvent(new CollectionPanelClickEvent(this, eventData));
        }

        protected override void ProcessMouseOverEvent(Vector3 mousePosition, Vector2 localPoint)
        {
        }
        #endregion

        protected override void SelectPanelInternal(bool value)
        {
            events.TriggerEvent(new CollectionPanelChangeSelectionStateEvent(this, value));
        }

        /// <summary>
        /// Visible only when the format panel is a leaf and is enabled.
        /// </summary>
        protected override bool IsPanelVisible()
        {
            return formatPanel.IsLeaf && formatPanel.IsEnabled;
        }
    }
}
