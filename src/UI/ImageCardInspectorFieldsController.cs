/*
 * Builds and drives the inspector for image panels: PopulateFieldsContainer creates the image URI,
 * mask URI, fit mode, zoom, offset and tint fields, fills the fit-mode dropdown from
 * GetFitModeNames and then wires the listeners in AddListeners. RefreshFields copies a panel's
 * content into the fields, showing each per-panel override when it is set and the panel format's
 * value otherwise. Edits flow back the other way: each listener compares the new value with the
 * one currently in effect and, only when it differs, enqueues a CommandCatalog.UpdatePanelContent
 * command for context.Panel.Id on historyManager. Clear buttons enqueue a command that clears the
 * per-panel override, so the format value applies again.
 */
using System;
using System.Collections.Generic;
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;

namespace CardCreator.UI
{
    public class ImageCardInspectorFieldsController : CardInspectorFieldsController
    {
        /// <summary>
        /// Field references are assigned in PopulateFieldsContainer and read by RefreshFields and
        /// by the listeners, so PopulateFieldsContainer has to run before either of them.
        /// </summary>
        URIInspectorField imageField;
        URIInspectorField maskField;
        DropdownInspectorField fitModeField;
        NumericInputInspectorField zoomField;
        Vector2InspectorField offsetField;
        ColorInspectorField tintField;

        public override bool ShowInspector => true;
        public override InspectorField DefaultSelectedField => imageField;
        
        public override void PopulateFieldsContainer()
        {
            imageField = AddField<URIInspectorField>();
            imageField.Label = ScriptLocalization.Field.ImageUri;
            // Both URI fields allow up to 2000 characters, and an empty field shows the localized
            // None hint.
            imageField.CharacterLimit = 2000;
            imageField.HintText = ScriptLocalization.Field.None;

            maskField = AddField<URIInspectorField>();
            maskField.Label = ScriptLocalization.Field.MaskUri;
            maskField.CharacterLimit = 2000;
            maskField.HintText = ScriptLocalization.Field.None;

            // The default browse folder for both URI fields is the assets/images folder under the
            // current save file's directory. With no save file open, DefaultFolder is left
            // untouched.
            ProjectManager projectManager = Atto.Core.Get<ProjectManager>();
            if(projectManager.CurrentSaveFile != null)
            {
                imageField.DefaultFolder = projectManager.CurrentSaveFile.Directory.FullName + "/assets/images";
                maskField.DefaultFolder = projectManager.CurrentSaveFile.Directory.FullName + "/assets/images";
            }

            fitModeField = AddField<DropdownInspectorField>();
            fitModeField.Label = ScriptLocalization.Field.FitMode;
            // Dropdown option indices follow the order of the names built by GetFitModeNames, and
            // option 0 is preselected.
            List<string> fitModeNames = GetFitModeNames();
            fitModeField.Initialize(fitModeNames, 0);
            fitModeField.ShowClearButton = true;

            zoomField = AddField<NumericInputInspectorField>();
            zoomField.Label = ScriptLocalization.Field.Zoom;
            // Zoom takes decimal input of at most 7 characters.
            zoomField.InputField.inputField.contentType = UnityEngine.UI.InputField.ContentType.DecimalNumber;
            zoomField.InputField.inputField.characterLimit = 7;
            zoomField.ShowClearButton = true;

            offsetField = AddField<Vector2InspectorField>();
            offsetField.Label = ScriptLocalization.Field.Offset;
            offsetField.ShowClearButton = true;

            tintField = AddField<ColorInspectorField>();
            tintField.Label = ScriptLocalization.Field.Tint;
            tintField.ShowClearButton = true;

            // AddListeners dereferences every field, so it must come after all of the AddField
            // calls above.
            AddListeners();
        }

        /// <summary>
        /// Expects image content and an image format. For any other type, as yields null and the
        /// first member access throws. For fit mode, zoom, offset and tint, the panel's own value
        /// wins when IsSet and the format value is shown otherwise. For example, a format zoom of
        /// 1.5 with an unset panel zoom shows 1.5, while a set panel zoom of 2 shows 2.
        /// </summary>
        public override void RefreshFields(IPanelContent content, IPanelContentFormat formatContent)
        {
            ImagePanelContent imageContent = content as ImagePanelContent;
            ImagePanelContentFormat imageFormatContent = formatContent as ImagePanelContentFormat;

            // URI and mask are shown exactly as stored on the panel, with no fallback to the
            // format.
            imageField.Text = imageContent.Uri;
            maskField.Text = imageContent.MaskUri;
            // The enum value is used directly as the dropdown index, matching the order built by
            // GetFitModeNames.
            if(imageContent.FitMode.IsSet) fitModeField.SelectOption((int)imageContent.FitMode.Value);
            else fitModeField.SelectOption((int)imageFormatContent.FitMode);

            float zoom = imageFormatContent.Zoom;
            if(imageContent.Zoom.IsSet) zoom = imageContent.Zoom.Value;
            zoomField.Value = zoom;

            Vector2 offset = imageFormatContent.Offset;
            if(imageContent.Offset.IsSet) offset = imageContent.Offset.Value;
            offsetField.SetValue(offset);

            Color tint = imageFormatContent.Tint;
            if(imageContent.Tint.IsSet) tint = imageContent.Tint.Value;
            tintField.Color = tint;
        }

        void AddListeners()
        {
            // The URI is committed only at the end of an edit, only while the selected panel is an
            // image panel, and only when the text differs from the stored Uri.
            imageField.OnEndEdit.AddListener(value => {
                if(context.Panel != null && context.Panel.PanelContent.PanelType == PanelType.Image)
                {
                    ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                    if(value != imageContent.Uri) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(context.Panel.Id, content => {
                        content.Uri = value;

                        // After the URI is set, a non-empty value also gets a white tint, but only
                        // when the panel tint is unflagged and still Color.clear and the format
                        // tint is also Color.clear. For example, an unset panel tint with a clear
                        // format tint becomes white, while a red format tint leaves the panel tint
                        // untouched. The format is read from context.FormatPanel when the command
                        // runs.
                        bool hasSetTint = content.Tint.IsSet || content.Tint.Value != Color.clear;
                        ImagePanelContentFormat imageFormatContent = (ImagePanelContentFormat)context.FormatPanel.PanelContentFormat;
                        bool hasDefaultTint = imageFormatContent.Tint != Color.clear;
                        if(!string.IsNullOrEmpty(value) && !hasSetTint && !hasDefaultTint)
                        {
                            content.Tint.Value = Color.white;
                        }
                    }));
                }
            });

            maskField.OnEndEdit.AddListener(value => {
                if(context.Panel != null && context.Panel.PanelContent.PanelType == PanelType.Image)
                {
                    ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                    if(value != imageContent.MaskUri) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(context.Panel.Id, content => {
                        content.MaskUri = value;
                    }));
                }
            });

            fitModeField.OnOptionSelected.AddListener((option) =>
            {
                // An option index of -1 is ignored, so only a real dropdown index is cast to
                // ImageFitMode.
                if(context.Panel != null && context.Panel.PanelContent.PanelType == PanelType.Image && option != -1)
                {
                    // The cast treats the dropdown index as the enum value. This holds while
                    // ImageFitMode values run 0, 1, 2… in the same order Enum.GetValues returns
                    // them.
                    ImageFitMode fitMode = (ImageFitMode)option;
                    ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                    ImagePanelContentFormat imageFormatContent = (ImagePanelContentFormat)formatContent;
                    // A command is enqueued only when the choice differs from the value in effect,
                    // which is the panel override if set and the format value otherwise. For
                    // example, with format Fit and no override, picking Fit does nothing, while
                    // picking Stretch stores a Stretch override.
                    bool hasSetExistingFit = imageContent.FitMode.IsSet && imageContent.FitMode.Value != fitMode;
                    bool hasFormatExistingFit = !imageContent.FitMode.IsSet && imageFormatContent.FitMode != fitMode;
                    if(hasSetExistingFit || hasFormatExistingFit) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(
                        context.Panel.Id,
                        content => content.FitMode.Value = fitMode
                    ));
                }
            });

            // The override is cleared only when one exists, so pressing clear on an unset fit mode
            // enqueues nothing.
            fitModeField.OnClearPressed.AddListener(() =>
            {
                ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                if(imageContent.FitMode.IsSet) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(
                    context.Panel.Id,
                    content => content.FitMode.Clear()
                ));
            });

            // Same in-effect comparison as fit mode. With format zoom 1 and no override, entering
            // 1 does nothing and entering 2 stores an override of 2. Entering 1 after that stores
            // an override of 1, because a set override is compared instead of the format.
            zoomField.OnEndEdit.AddListener(zoom => {
                ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                ImagePanelContentFormat imageFormatContent = (ImagePanelContentFormat)formatContent;
                bool hasSetExistingZoom = imageContent.Zoom.IsSet && imageContent.Zoom.Value != zoom;
                bool hasFormatExistingZoom = !imageContent.Zoom.IsSet && imageFormatContent.Zoom != zoom;
                if(hasSetExistingZoom || hasFormatExistingZoom) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(
                    context.Panel.Id,
                    content => content.Zoom.Value = zoom
                ));
            });
            
            zoomField.OnClearPressed.AddListener(() =>
            {
                ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                if(imageContent.Zoom.IsSet) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(
                    context.Panel.Id,
                    content => content.Zoom.Clear()
                ));
            });

            // Offset commits on every value change rather than at the end of an edit, using the
            // same comparison against the value in effect.
            offsetField.OnValueChange.AddListener((offset) =>
            {
                bool hasSetOffset;
                bool hasFormatOffset;
                
                ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                ImagePanelContentFormat imageFormatContent = (ImagePanelContentFormat)formatContent;
                hasSetOffset = imageContent.Offset.IsSet && imageContent.Offset.Value != offset;
                hasFormatOffset = !imageContent.Offset.IsSet && imageFormatContent.Offset != offset;
                
                if(hasSetOffset || hasFormatOffset) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(
                    context.Panel.Id,
                    content => content.Offset.Value = offset
                ));
            });
            
            offsetField.OnClearPressed.AddListener(() =>
            {
                ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                if(imageContent.Offset.IsSet) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(
                    context.Panel.Id,
                    content => content.Offset.Clear()
                ));
            });

            // A picked tint is stored only when it differs from the panel override, or from the
            // format tint when no override is set.
            tintField.OnColorPicked.AddListener((color) =>
            {
                bool hasSetTint;
                bool hasFormatTint;
                
                ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                ImagePanelContentFormat imageFormatContent = (ImagePanelContentFormat)formatContent;
                hasSetTint = imageContent.Tint.IsSet && imageContent.Tint.Value != color;
                hasFormatTint = !imageContent.Tint.IsSet && imageFormatContent.Tint != color;
                
                if(hasSetTint || hasFormatTint) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(
                    context.Panel.Id,
                    content => content.Tint.Value = color
                ));
            });

            tintField.OnClearPressed.AddListener(() =>
            {
                ImagePanelContent imageContent = (ImagePanelContent)panelContent;
                if(imageContent.Tint.IsSet) historyManager.EnqueueAction(CommandCatalog.UpdatePanelContent<ImagePanelContent>(
                    context.Panel.Id,
                    content => content.Tint.Clear()
                ));
            });
        }

        /// <summary>
        /// Returns one label per ImageFitMode value in Enum.GetValues order, so each list index
        /// lines up with the dropdown option the listeners receive. Fit, FitHeight, FitWidth and
        /// Stretch get localized labels, and any other value falls back to its enum name.
        /// </summary>
        List<string> GetFitModeNames()
        {
            List<string> fitModes = new List<string>();
            ImageFitMode[] modeValues = (ImageFitMode[])Enum.GetValues(typeof(ImageFitMode));
            foreach(ImageFitMode mode in modeValues)
            {
                switch(mode)
                {
                    case ImageFitMode.Fit :
                        fitModes.Add(ScriptLocalization.Field.Fit);
                        break;
                    case ImageFitMode.FitHeight :
                        fitModes.Add(ScriptLocalization.Field.FitHeight);
                        break;
                    case ImageFitMode.FitWidth :
                        fitModes.Add(ScriptLocalization.Field.FitWidth);
                        break;
                    case ImageFitMode.Stretch :
                        fitModes.Add(ScriptLocalization.Field.Stretch);
                        break;
                    default :
                        fitModes.Add(Enum.GetName(typeof(ImageFitMode), mode));
                        break;
                }
            }

            return fitModes;
        }
    }
}
