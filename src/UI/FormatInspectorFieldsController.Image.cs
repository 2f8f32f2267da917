/*
 * Inspector fields for image panel content: builds four fields (image URI, mask URI, fit-mode
 * dropdown, tint color), loads them from an ImagePanelContentFormat on refresh, and turns each
 * user edit into an undoable UpdatePanelContentFormat command keyed by the current panel's id.
 * Before queuing, every listener calls CheckIfPanelCanBeUpdated to confirm that a card format is
 * loaded and that the panel still exists as an image panel. The fit-mode dropdown's option index
 * is used directly as the ImageFitMode value, so the label list must follow the enum's value
 * order.
 */
using System.Collections.Generic;
using System.IO;
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class ImageFormatInspectorFieldsController : FormatInspectorFieldsController
    {

        #region Members

        private URIInspectorField imageField = null;
        private URIInspectorField maskField = null;
        private DropdownInspectorField fitModeField = null;
        private ColorInspectorField tintField = null;

        #endregion


        #region Properties

        public override bool CanBeMainField => false;
        public override bool ShowInspector => true;

        public override InspectorField DefaultSelectedField => imageField;

        #endregion


        #region Methods

        public override void PopulateSpecificFieldsContainer()
        {
            imageField = AddField<URIInspectorField>();
            imageField.Label = ScriptLocalization.Field.ImageUri;
            imageField.CharacterLimit = 2000;
            imageField.HintText = ScriptLocalization.Field.None;

            maskField = AddField<URIInspectorField>();
            maskField.Label = ScriptLocalization.Field.MaskUri;
            maskField.CharacterLimit = 2000;
            maskField.HintText = ScriptLocalization.Field.None;

            // When a save file is open, both URI pickers start browsing in its assets/images
            // subfolder; with no save file the default folder is left unset.
            var projectManager = Core.Get<ProjectManager>();
            if (projectManager.CurrentSaveFile != null)
            {
                imageField.DefaultFolder = projectManager.CurrentSaveFile.Directory.FullName + "/assets/images";
                maskField.DefaultFolder = projectManager.CurrentSaveFile.Directory.FullName + "/assets/images";
            }

            fitModeField = AddField<DropdownInspectorField>();
            fitModeField.Label = ScriptLocalization.Field.FitMode;
            var names = GetFitModeNames();
            // GetFitModeNames lists labels in Enum.GetValues order. RefreshFields casts FitMode to
            // int and the listener casts the option back, so both treat the option index and the
            // enum's integer value as the same thing.
            fitModeField.Initialize(names, 0);

            tintField = AddField<ColorInspectorField>();
            tintField.Label = ScriptLocalization.Field.Tint;

            AddListeners();
        }

        public override void RefreshFields(IPanelContentFormat content)
        {
            // The caller must pass an ImagePanelContentFormat; the as-cast yields null for any
            // other type.
            var format = content as ImagePanelContentFormat;
            imageField.Text = format.Image;
            maskField.Text = format.Mask;
            fitModeField.SelectOption((int)format.FitMode);
            tintField.Color = format.Tint;
        }

        private void AddListeners()
        {
            imageField.OnEndEdit.AddListener((value) =>
            {
                if (CheckIfPanelCanBeUpdated())
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ImagePanelContentFormat>(
                        context.Panel.Id,
                        (content) =>
                        {
                            content.Image = value;
                            // A non-empty image combined with a fully transparent tint in the UI
                            // field gets an opaque white tint in the same command, so one undo
                            // reverts both. Clearing the image leaves the tint as it is.
                            if (!string.IsNullOrEmpty(value) && tintField.Color == Color.clear)
                            {
                                content.Tint = Color.white;
                            }
                        }), false);
                }
            });

            maskField.OnEndEdit.AddListener((value) =>
            {
                if (CheckIfPanelCanBeUpdated())
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ImagePanelContentFormat>(
                        context.Panel.Id,
                        (content) =>
                        {
                            content.Mask = value;
                        }), false);
                }
            });

            fitModeField.OnOptionSelected.AddListener((option) =>
            {
                // An option of -1 means nothing is selected and is ignored. Picking the mode that
                // is already active queues nothing, which keeps no-op entries out of the history.
                if (CheckIfPanelCanBeUpdated() && option != -1)
                {
                    var fitMode = (ImageFitMode)option;
                    if (fitMode != (panelContentFormat as ImagePanelContentFormat).FitMode)
                    {
                        historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ImagePanelContentFormat>(
                            context.Panel.Id,
                            (content) =>
                            {
                                content.FitMode = fitMode;
                                // Changing the fit mode also resets the pan offset to zero and the
                                // zoom to 1, so framing from the previous mode is not carried
                                // over.
                                content.Offset = Vector2.zero;
                                content.Zoom = 1f;
                            }), false);
                    }
                }
            });

            tintField.OnColorPicked.AddListener((color) =>
            {
                if (CheckIfPanelCanBeUpdated())
                {
                    historyManager.EnqueueAction(CommandCatalog.UpdatePanelContentFormat<ImagePanelContentFormat>(
                        context.Panel.Id,
                        (content) =>
                        {
                            content.Tint = color;
                        }), false);
                }
            });
        }

        /// <summary>
        /// Returns true only when a card format is loaded, it holds a panel with the context's id,
        /// and that panel's content type is Image. This stops edits from being queued against a
        /// panel that is gone or has switched to another type.
        /// </summary>
        private bool CheckIfPanelCanBeUpdated()
        {
            bool canBeUpdated = false;
            if (formatManager.CardFormat != null)
            {
                var panel = formatManager.CardFormat.GetPanel(context.Panel.Id);
                if (panel != null && panel.PanelContentFormat.PanelType == PanelType.Image)
                {
                    canBeUpdated = true;
                }
            }
            return canBeUpdated;
        }

        private List<string> GetFitModeNames()
        {
            var names = new List<string>();
            // Every enum value gets a label: the four known modes use localized strings, and any
            // other value falls back to its identifier. The list length therefore always equals
            // the number of enum values.
            foreach (var fitMode in (ImageFitMode[])System.Enum.GetValues(typeof(ImageFitMode)))
            {
                switch (fitMode)
                {
                    case ImageFitMode.Fit:
                        {
                            names.Add(ScriptLocalization.Field.Fit);
                            break;
                        }
                    case ImageFitMode.FitHeight:
                        {
                            names.Add(ScriptLocalization.Field.FitHeight);
                            break;
                        }
                    case ImageFitMode.FitWidth:
                        {
                            names.Add(ScriptLocalization.Field.FitWidth);
                            break;
                        }
                    case ImageFitMode.Stretch:
                        {
                            names.Add(ScriptLocalization.Field.Stretch);
                            break;
                        }
                    default:
                        {
                            names.Add(System.Enum.GetName(typeof(ImageFitMode), fitMode));
                            break;
                        }
                }
            }
            return names;
        }

#endregion
    }
}
