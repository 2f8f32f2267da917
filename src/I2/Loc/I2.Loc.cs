/*
 * Exposes each localization term the program uses as a static string property, grouped into nested
 * static classes by the part of the term key before the slash. It also adds a helper that fills
 * named placeholders in a translated string. Every property getter forwards a fixed term key and
 * the same fixed arguments to LocalizationManager.GetTranslation on each read, and the class keeps
 * no state of its own. Process runs after such a lookup: it scans the translated text for {[...]}
 * markers, pairs them in order with the caller's values, and hands the resulting map to
 * LocalizationManager.ApplyLocalizationParams to rewrite the text.
 */
namespace I2.Loc
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    /// Static and stateless, so any caller can read a property at any time without creating or
    /// initializing anything here. Nested class names mirror the group prefix of the term keys, so
    /// ScriptLocalization.Export.PdfError reads the term "Export/PdfError". When adding a term,
    /// place it in the class whose name matches its prefix, or create a class for a new prefix, and
    /// keep the key string and property name in step.
    /// </summary>
    public static class ScriptLocalization
    {
        /// <summary>
        /// Holds the terms whose keys start with "Blueprint/". Inside the nested Variables class
        /// further down, the simple name Blueprint resolves to that class's own string property,
        /// not to this class, so code written there must qualify this one as
        /// ScriptLocalization.Blueprint.
        /// </summary>
        public static class Blueprint
        {
            public static string EditSide
            {
                get
                {
                    // The key is a verbatim literal, "group/name", and must match a term in the
                    // localization source exactly, case included. Renaming the property does not
                    // rename the term, and renaming the term without editing this literal leaves
                    // the getter asking for a key that no longer exists.
                    return LocalizationManager.GetTranslation(@"Blueprint/EditSide", true, 0, true, false, null, null);
                }
            }

            public static string CantMerge
            {
                get
                {
                    // The getter does not cache the result. Each read makes a new GetTranslation
                    // call, so a caller that keeps the returned string holds the text as it was at
                    // the moment of that read.
                    return LocalizationManager.GetTranslation(@"Blueprint/CantMerge", true, 0, true, false, null, null);
                }
            }

            public static string DividerHelp
            {
                get
                {
                    // The same trailing arguments, true, 0, true, false, null, null, appear in
                    // every getter in this file. If one term needs different lookup options,
                    // change its call alone and leave the others as they are. A shared change has
                    // to be repeated in every getter to keep them consistent.
                    return LocalizationManager.GetTranslation(@"Blueprint/DividerHelp", true, 0, true, false, null, null);
                }
            }

            public static string CantDeleteBlueprint
            {
                get
                {
                    // Only the key literal differs between this getter and its siblings. A typo in
                    // the literal does not fail at compile time; the mismatch shows up only when
                    // the lookup runs.
                    return LocalizationManager.GetTranslation(@"Blueprint/CantDeleteBlueprint", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the terms whose keys start with "Collection/". Variables also declares a string
        /// property named Collection, so inside Variables this class has to be written as
        /// ScriptLocalization.Collection.
        /// </summary>
        public static class Collection
        {
            public static string CardNumber
            {
                get
                {
                    // Returns the looked-up text unchanged. If the stored translation contains
                    // {[...]} markers, the caller must pass the result through Process to fill
                    // them, because these getters never substitute values themselves.
                    return LocalizationManager.GetTranslation(@"Collection/CardNumber", true, 0, true, false, null, null);
                }
            }

            public static string Backup
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Collection/Backup", true, 0, true, false, null, null);
                }
            }

            public static string BlueprintName
            {
                get
                {
                    // The property name repeats the key's suffix, BlueprintName for
                    // "Collection/BlueprintName". Keep this one-to-one naming when adding terms so
                    // that a property can be found from its key and a key from its property.
                    return LocalizationManager.GetTranslation(@"Collection/BlueprintName", true, 0, true, false, null, null);
                }
            }

            public static string Description
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Collection/Description", true, 0, true, false, null, null);
                }
            }

            public static string NewBlueprint
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Collection/NewBlueprint", true, 0, true, false, null, null);
                }
            }

            public static string Latest
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Collection/Latest", true, 0, true, false, null, null);
                }
            }

            public static string LinkBlueprintTitle
            {
                get
                {
                    // This term and LinkBlueprintBody below are separate keys. Title and body text
                    // are looked up independently, so each can be translated or changed without
                    // touching the other.
                    return LocalizationManager.GetTranslation(@"Collection/LinkBlueprintTitle", true, 0, true, false, null, null);
                }
            }

            public static string LinkBlueprintBody
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Collection/LinkBlueprintBody", true, 0, true, false, null, null);
                }
            }

            public static string RenameBlueprint
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Collection/RenameBlueprint", true, 0, true, false, null, null);
                }
            }

            public static string EditInlineGraphic
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Collection/EditInlineGraphic", true, 0, true, false, null, null);
                }
            }

            public static string RestoreBackupTitle
            {
                get
                {
                    // Paired with RestoreBackupBody below. The two are independent lookups, and
                    // nothing here requires that both exist or that they are read together.
                    return LocalizationManager.GetTranslation(@"Collection/RestoreBackupTitle", true, 0, true, false, null, null);
                }
            }

            public static string RestoreBackupBody
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Collection/RestoreBackupBody", true, 0, true, false, null, null);
                }
            }

            public static string SaveBackupWarning
            {
                get
                {
                    // Each group's getters form a flat list with no ordering dependency among
                    // them. They can be reordered, added or removed freely, as long as callers
                    // that reference a removed property are updated.
                    return LocalizationManager.GetTranslation(@"Collection/SaveBackupWarning", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the terms whose keys start with "Common/". Some property names here also appear in
        /// other groups, Name in Variables and None and Icon in Field, but each reads its own key,
        /// so same-named properties in different classes can hold different text.
        /// </summary>
        public static class Common
        {
            public static string Accept
            {
                get
                {
                    // A plain lookup of a fixed key. Reading it twice in a row performs two
                    // separate GetTranslation calls with identical arguments.
                    return LocalizationManager.GetTranslation(@"Common/Accept", true, 0, true, false, null, null);
                }
            }

            public static string Unnamed
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Unnamed", true, 0, true, false, null, null);
                }
            }

            public static string Cancel
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Cancel", true, 0, true, false, null, null);
                }
            }

            public static string Exit
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Exit", true, 0, true, false, null, null);
                }
            }

            public static string ExitWithoutSave
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/ExitWithoutSave", true, 0, true, false, null, null);
                }
            }

            public static string Load
            {
                get
                {
                    // Load and LoadProject below are distinct keys. Callers choose between them by
                    // property, and this class does not relate one to the other.
                    return LocalizationManager.GetTranslation(@"Common/Load", true, 0, true, false, null, null);
                }
            }

            public static string New
            {
                get
                {
                    // The property is named New. It is a static member name here, not the C#
                    // keyword, and must always be accessed through its class as Common.New.
                    return LocalizationManager.GetTranslation(@"Common/New", true, 0, true, false, null, null);
                }
            }

            public static string LoadProject
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/LoadProject", true, 0, true, false, null, null);
                }
            }

            public static string Name
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Name", true, 0, true, false, null, null);
                }
            }

            public static string Link
            {
                get
                {
                    // Reads "Common/Link". Collection has its own LinkBlueprintTitle and
                    // LinkBlueprintBody terms, which are unrelated keys despite the shared word.
                    return LocalizationManager.GetTranslation(@"Common/Link", true, 0, true, false, null, null);
                }
            }

            public static string Duplicate
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Duplicate", true, 0, true, false, null, null);
                }
            }

            public static string Back
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Back", true, 0, true, false, null, null);
                }
            }

            public static string Front
            {
                get
                {
                    // Front and Back above are two independent terms. Export keeps its own front
                    // and back terms, such as FrontPdf and BackPdf, under the "Export/" prefix.
                    return LocalizationManager.GetTranslation(@"Common/Front", true, 0, true, false, null, null);
                }
            }

            public static string Code
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Code", true, 0, true, false, null, null);
                }
            }

            public static string Icon
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Icon", true, 0, true, false, null, null);
                }
            }

            public static string Image
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Image", true, 0, true, false, null, null);
                }
            }

            public static string None
            {
                get
                {
                    // Reads "Common/None". Field.None reads "Field/None", a different key, so the
                    // two can be translated differently even though their property names match.
                    return LocalizationManager.GetTranslation(@"Common/None", true, 0, true, false, null, null);
                }
            }

            public static string Save
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Save", true, 0, true, false, null, null);
                }
            }

            public static string SaveAndExit
            {
                get
                {
                    // Save and SaveAndExit are looked up separately. The combined label is its own
                    // term and is not built from the Save text.
                    return LocalizationManager.GetTranslation(@"Common/SaveAndExit", true, 0, true, false, null, null);
                }
            }

            public static string Text
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Common/Text", true, 0, true, false, null, null);
                }
            }

            public static string All
            {
                get
                {
                    // The last getter in Common. Like every getter here, it returns what
                    // GetTranslation gives back for the key, with no post-processing.
                    return LocalizationManager.GetTranslation(@"Common/All", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the terms whose keys start with "Export/". It is the largest group here, and all
        /// of its getters use the same call shape as every other group.
        /// </summary>
        public static class Export
        {
            public static string BackImages
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/BackImages", true, 0, true, false, null, null);
                }
            }

            public static string BackPdf
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/BackPdf", true, 0, true, false, null, null);
                }
            }

            public static string BackThumbnails
            {
                get
                {
                    // Front and back counterparts (FrontImages/BackImages, FrontPdf/BackPdf,
                    // FrontThumbnails/BackThumbnails) are separate terms. A new side-specific term
                    // needs both variants added if callers expect a pair.
                    return LocalizationManager.GetTranslation(@"Export/BackThumbnails", true, 0, true, false, null, null);
                }
            }

            public static string CancelMessage
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/CancelMessage", true, 0, true, false, null, null);
                }
            }

            public static string End
            {
                get
                {
                    // Start and End are ordinary static string properties under Export. They are
                    // names of terms here, not methods, and read "Export/Start" and "Export/End"
                    // when accessed.
                    return LocalizationManager.GetTranslation(@"Export/End", true, 0, true, false, null, null);
                }
            }

            public static string FilesLockedMessage
            {
                get
                {
                    // A fixed key lookup. Any placeholder filling the caller needs for this
                    // message has to be done afterwards with Process.
                    return LocalizationManager.GetTranslation(@"Export/FilesLockedMessage", true, 0, true, false, null, null);
                }
            }

            public static string FrontImages
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/FrontImages", true, 0, true, false, null, null);
                }
            }

            public static string FrontPdf
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/FrontPdf", true, 0, true, false, null, null);
                }
            }

            public static string FrontThumbnails
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/FrontThumbnails", true, 0, true, false, null, null);
                }
            }

            public static string ImageCancelled
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/ImageCancelled", true, 0, true, false, null, null);
                }
            }

            public static string ImageError
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/ImageError", true, 0, true, false, null, null);
                }
            }

            public static string ImageFolderBrowserTitle
            {
                get
                {
                    // The ImageFolderBrowserTitle and PdfFolderBrowserTitle terms are independent
                    // keys. Each browse dialog gets its own text.
                    return LocalizationManager.GetTranslation(@"Export/ImageFolderBrowserTitle", true, 0, true, false, null, null);
                }
            }

            public static string ImageSubfolder
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/ImageSubfolder", true, 0, true, false, null, null);
                }
            }

            public static string ImageSuccess
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/ImageSuccess", true, 0, true, false, null, null);
                }
            }

            public static string InvalidPath
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/InvalidPath", true, 0, true, false, null, null);
                }
            }

            public static string Main
            {
                get
                {
                    // Reads "Export/Main". TabletopMain below is a separate key, so the two are
                    // looked up independently.
                    return LocalizationManager.GetTranslation(@"Export/Main", true, 0, true, false, null, null);
                }
            }

            public static string NoCards
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/NoCards", true, 0, true, false, null, null);
                }
            }

            public static string NoOptions
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/NoOptions", true, 0, true, false, null, null);
                }
            }

            public static string OverwriteAccept
            {
                get
                {
                    // The four Overwrite terms (Accept, Body, Cancel, Title) are independent
                    // lookups. They are listed alphabetically within this block, which carries no
                    // meaning for the code.
                    return LocalizationManager.GetTranslation(@"Export/OverwriteAccept", true, 0, true, false, null, null);
                }
            }

            public static string OverwriteBody
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/OverwriteBody", true, 0, true, false, null, null);
                }
            }

            public static string OverwriteCancel
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/OverwriteCancel", true, 0, true, false, null, null);
                }
            }

            public static string OverwriteTitle
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/OverwriteTitle", true, 0, true, false, null, null);
                }
            }

            public static string PdfBackFilename
            {
                get
                {
                    // Reads "Export/PdfBackFilename". PdfFileName and PdfFrontFilename are
                    // separate keys whose property names differ in capitalization (FileName vs
                    // Filename). Use the property names exactly as declared.
                    return LocalizationManager.GetTranslation(@"Export/PdfBackFilename", true, 0, true, false, null, null);
                }
            }

            public static string PdfDocumentAuthor
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/PdfDocumentAuthor", true, 0, true, false, null, null);
                }
            }

            public static string PdfDocumentTitle
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/PdfDocumentTitle", true, 0, true, false, null, null);
                }
            }

            public static string PdfError
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/PdfError", true, 0, true, false, null, null);
                }
            }

            public static string PdfFileName
            {
                get
                {
                    // Note the capital N in PdfFileName, unlike the neighbouring Filename
                    // properties. The key literal "Export/PdfFileName" uses that same casing, and
                    // term keys are matched exactly.
                    return LocalizationManager.GetTranslation(@"Export/PdfFileName", true, 0, true, false, null, null);
                }
            }

            public static string PdfFolderBrowserTitle
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/PdfFolderBrowserTitle", true, 0, true, false, null, null);
                }
            }

            public static string PdfFrontFilename
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/PdfFrontFilename", true, 0, true, false, null, null);
                }
            }

            public static string PdfSuccess
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/PdfSuccess", true, 0, true, false, null, null);
                }
            }

            public static string ProcessThumbnails
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/ProcessThumbnails", true, 0, true, false, null, null);
                }
            }

            public static string Start
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/Start", true, 0, true, false, null, null);
                }
            }

            public static string TabletopFilename
            {
                get
                {
                    // The Tabletop terms form their own cluster of keys under "Export/". Their
                    // shared Tabletop prefix lives only in the names and has no meaning to the
                    // lookup.
                    return LocalizationManager.GetTranslation(@"Export/TabletopFilename", true, 0, true, false, null, null);
                }
            }

            public static string TabletopMain
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/TabletopMain", true, 0, true, false, null, null);
                }
            }

            public static string TabletopSubfolder
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/TabletopSubfolder", true, 0, true, false, null, null);
                }
            }

            public static string TabletopGeneratingBackFiles
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/TabletopGeneratingBackFiles", true, 0, true, false, null, null);
                }
            }

            public static string TabletopGeneratingFrontFiles
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/TabletopGeneratingFrontFiles", true, 0, true, false, null, null);
                }
            }

            public static string TabletopHelperInputPathTitle
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/TabletopHelperInputPathTitle", true, 0, true, false, null, null);
                }
            }

            public static string TabletopHelperError
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Export/TabletopHelperError", true, 0, true, false, null, null);
                }
            }

            public static string TabletopHelperSuccess
            {
                get
                {
                    // The last getter in Export. Like every getter here, it returns what
                    // GetTranslation gives back for the key, with no post-processing.
                    return LocalizationManager.GetTranslation(@"Export/TabletopHelperSuccess", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the terms whose keys start with "Field/". Because it declares string properties
        /// named Color and None, code added inside this class that needs UnityEngine.Color must
        /// qualify that type, since the simple name Color resolves to the property here.
        /// </summary>
        public static class Field
        {
            public static string Data
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Data", true, 0, true, false, null, null);
                }
            }

            public static string Color
            {
                get
                {
                    // Inside Field, Color is this string property. Outside Field, the imported
                    // UnityEngine.Color type is unaffected, because the property is only reached
                    // through the Field class.
                    return LocalizationManager.GetTranslation(@"Field/Color", true, 0, true, false, null, null);
                }
            }

            public static string Font
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Font", true, 0, true, false, null, null);
                }
            }

            public static string Format
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Format", true, 0, true, false, null, null);
                }
            }

            public static string HorizontalAlignment
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/HorizontalAlignment", true, 0, true, false, null, null);
                }
            }

            public static string Icon
            {
                get
                {
                    // Reads "Field/Icon", a different key from "Common/Icon". Same-named
                    // properties in different groups never share text by themselves.
                    return LocalizationManager.GetTranslation(@"Field/Icon", true, 0, true, false, null, null);
                }
            }

            public static string Padding
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Padding", true, 0, true, false, null, null);
                }
            }

            public static string Rotate
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Rotate", true, 0, true, false, null, null);
                }
            }

            public static string Size
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Size", true, 0, true, false, null, null);
                }
            }

            public static string VerticalAlignment
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/VerticalAlignment", true, 0, true, false, null, null);
                }
            }

            public static string Default
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Default", true, 0, true, false, null, null);
                }
            }

            public static string Tint
            {
                get
                {
                    // Each getter reads a single fixed key and takes no arguments, so these label
                    // lookups cannot vary with a field's state.
                    return LocalizationManager.GetTranslation(@"Field/Tint", true, 0, true, false, null, null);
                }
            }

            public static string ImageUri
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/ImageUri", true, 0, true, false, null, null);
                }
            }

            public static string MaskUri
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/MaskUri", true, 0, true, false, null, null);
                }
            }

            public static string None
            {
                get
                {
                    // Reads "Field/None", a key independent of "Common/None". Callers pick which
                    // one to show by the class they name.
                    return LocalizationManager.GetTranslation(@"Field/None", true, 0, true, false, null, null);
                }
            }

            public static string FitMode
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/FitMode", true, 0, true, false, null, null);
                }
            }

            public static string Fit
            {
                get
                {
                    // Fit, FitHeight, FitWidth and Stretch are separate terms next to FitMode. The
                    // code ties none of them to an enum or to each other, so adding a new mode
                    // means adding a new property and key by hand.
                    return LocalizationManager.GetTranslation(@"Field/Fit", true, 0, true, false, null, null);
                }
            }

            public static string FitHeight
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/FitHeight", true, 0, true, false, null, null);
                }
            }

            public static string FitWidth
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/FitWidth", true, 0, true, false, null, null);
                }
            }

            public static string Stretch
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Stretch", true, 0, true, false, null, null);
                }
            }

            public static string Outline
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Outline", true, 0, true, false, null, null);
                }
            }

            public static string OutlineDistance
            {
                get
                {
                    // Outline and OutlineDistance are independent lookups. This class does not
                    // bind the distance label to the outline label.
                    return LocalizationManager.GetTranslation(@"Field/OutlineDistance", true, 0, true, false, null, null);
                }
            }

            public static string ImageScaling
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/ImageScaling", true, 0, true, false, null, null);
                }
            }

            public static string ImageOffset
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/ImageOffset", true, 0, true, false, null, null);
                }
            }

            public static string LineSpacing
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/LineSpacing", true, 0, true, false, null, null);
                }
            }

            public static string FontSize
            {
                get
                {
                    // FontSize and Size above are distinct keys, as are Font and FontSize. Each
                    // property reads exactly the key in its literal.
                    return LocalizationManager.GetTranslation(@"Field/FontSize", true, 0, true, false, null, null);
                }
            }

            public static string DefaultText
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/DefaultText", true, 0, true, false, null, null);
                }
            }

            public static string TypeHere
            {
                get
                {
                    // Reads "Field/TypeHere". DefaultText above is a separate key; the code links
                    // the two in no way.
                    return LocalizationManager.GetTranslation(@"Field/TypeHere", true, 0, true, false, null, null);
                }
            }

            public static string Zoom
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Field/Zoom", true, 0, true, false, null, null);
                }
            }

            public static string Offset
            {
                get
                {
                    // The last getter in Field. It reads "Field/Offset", a different key from
                    // ImageOffset.
                    return LocalizationManager.GetTranslation(@"Field/Offset", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the terms whose keys start with "File/". Within ScriptLocalization and its nested
        /// classes, the simple name File refers to this class. System.IO is not imported in this
        /// file, so the name does not clash here.
        /// </summary>
        public static class File
        {
            public static string OpenProject
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"File/OpenProject", true, 0, true, false, null, null);
                }
            }

            public static string ProjectFilter
            {
                get
                {
                    // A plain lookup of "File/ProjectFilter". Any use of the text, for example as
                    // a file dialog filter, takes the returned string exactly as translated.
                    return LocalizationManager.GetTranslation(@"File/ProjectFilter", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the single term with the "Output/" prefix. It follows the same getter pattern as
        /// the larger groups.
        /// </summary>
        public static class Output
        {
            public static string Pagination
            {
                get
                {
                    // Returns the raw translation of "Output/Pagination". If that text carries
                    // {[...]} markers, fill them with Process, passing values in the order the
                    // markers appear in the translated text.
                    return LocalizationManager.GetTranslation(@"Output/Pagination", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the terms whose keys start with "Project/". They fall into general project
        /// messages followed by CSV and Excel clusters, which are flat, independent properties.
        /// </summary>
        public static class Project
        {
            public static string SaveFirst
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/SaveFirst", true, 0, true, false, null, null);
                }
            }

            public static string ErrorLoading
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ErrorLoading", true, 0, true, false, null, null);
                }
            }

            public static string Saved
            {
                get
                {
                    // Saved and ErrorSaving are separate keys, each fetched with its own
                    // GetTranslation call.
                    return LocalizationManager.GetTranslation(@"Project/Saved", true, 0, true, false, null, null);
                }
            }

            public static string ErrorSaving
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ErrorSaving", true, 0, true, false, null, null);
                }
            }

            public static string ErrorFolderNotEmpty
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ErrorFolderNotEmpty", true, 0, true, false, null, null);
                }
            }

            public static string CantUpgrade
            {
                get
                {
                    // A fixed key lookup like its neighbours. The getter neither knows nor checks
                    // whether an upgrade is possible; it only returns text.
                    return LocalizationManager.GetTranslation(@"Project/CantUpgrade", true, 0, true, false, null, null);
                }
            }

            public static string FontNotFound
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/FontNotFound", true, 0, true, false, null, null);
                }
            }

            public static string ImageNotFound
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ImageNotFound", true, 0, true, false, null, null);
                }
            }

            public static string CSVImport
            {
                get
                {
                    // The CSV terms mirror the Excel terms below, one property per key. A new CSV
                    // message usually implies a matching Excel one only by convention, and nothing
                    // here enforces it.
                    return LocalizationManager.GetTranslation(@"Project/CSVImport", true, 0, true, false, null, null);
                }
            }

            public static string CSVExport
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/CSVExport", true, 0, true, false, null, null);
                }
            }

            public static string CSVOpenTitle
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/CSVOpenTitle", true, 0, true, false, null, null);
                }
            }

            public static string CSVOpenFilter
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/CSVOpenFilter", true, 0, true, false, null, null);
                }
            }

            public static string CSVImportError
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/CSVImportError", true, 0, true, false, null, null);
                }
            }

            public static string CSVExportError
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/CSVExportError", true, 0, true, false, null, null);
                }
            }

            public static string ExcelImport
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ExcelImport", true, 0, true, false, null, null);
                }
            }

            public static string ExcelExport
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ExcelExport", true, 0, true, false, null, null);
                }
            }

            public static string ExcelOpenTitle
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ExcelOpenTitle", true, 0, true, false, null, null);
                }
            }

            public static string ExcelOpenFilter
            {
                get
                {
                    // Reads "Project/ExcelOpenFilter". As with CSVOpenFilter, the text is returned
                    // as translated, with no processing.
                    return LocalizationManager.GetTranslation(@"Project/ExcelOpenFilter", true, 0, true, false, null, null);
                }
            }

            public static string ExcelImportError
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ExcelImportError", true, 0, true, false, null, null);
                }
            }

            public static string ExcelExportError
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ExcelExportError", true, 0, true, false, null, null);
                }
            }

            public static string ExcelNoWS
            {
                get
                {
                    // The ExcelNoWS, ExcelWSTooLong and ExcelWSInvalid names keep their
                    // abbreviation exactly as declared. Their key literals use the same spelling,
                    // and a change to one side alone breaks the match.
                    return LocalizationManager.GetTranslation(@"Project/ExcelNoWS", true, 0, true, false, null, null);
                }
            }

            public static string ExcelWSTooLong
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ExcelWSTooLong", true, 0, true, false, null, null);
                }
            }

            public static string ExcelWSInvalid
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ExcelWSInvalid", true, 0, true, false, null, null);
                }
            }

            public static string ExcelDuplicatedName
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Project/ExcelDuplicatedName", true, 0, true, false, null, null);
                }
            }

            public static string ExcelBlueprintInvalid
            {
                get
                {
                    // The last getter in Project. It reads "Project/ExcelBlueprintInvalid", which
                    // is independent of the Blueprint group despite the shared word.
                    return LocalizationManager.GetTranslation(@"Project/ExcelBlueprintInvalid", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the terms whose keys start with "Splash/", using the same getter pattern as the
        /// other groups.
        /// </summary>
        public static class Splash
        {
            public static string Restore
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Splash/Restore", true, 0, true, false, null, null);
                }
            }

            public static string UnsavedChangesBody
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Splash/UnsavedChangesBody", true, 0, true, false, null, null);
                }
            }

            public static string UnsavedChangesTitle
            {
                get
                {
                    // The UnsavedChanges title and body are separate keys, as are the
                    // UpgradeProject title and body below. Each pair is two independent lookups.
                    return LocalizationManager.GetTranslation(@"Splash/UnsavedChangesTitle", true, 0, true, false, null, null);
                }
            }

            public static string UpgradeProjectBody
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Splash/UpgradeProjectBody", true, 0, true, false, null, null);
                }
            }

            public static string UpgradeProjectTitle
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Splash/UpgradeProjectTitle", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Holds the terms whose keys start with "Variables/". This class declares properties named
        /// Blueprint, Collection and Name, which hide the sibling classes
        /// ScriptLocalization.Blueprint and ScriptLocalization.Collection for any code written
        /// inside it.
        /// </summary>
        public static class Variables
        {
            public static string Amount
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Variables/Amount", true, 0, true, false, null, null);
                }
            }

            public static string CardCount
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Variables/CardCount", true, 0, true, false, null, null);
                }
            }

            public static string Blueprint
            {
                get
                {
                    // Inside Variables, the simple name Blueprint means this string property. Code
                    // written here that needs the Blueprint group class must spell out
                    // ScriptLocalization.Blueprint.
                    return LocalizationManager.GetTranslation(@"Variables/Blueprint", true, 0, true, false, null, null);
                }
            }

            public static string Collection
            {
                get
                {
                    // As with Blueprint above, this property hides the Collection group class
                    // inside Variables. It reads "Variables/Collection", not any "Collection/"
                    // key.
                    return LocalizationManager.GetTranslation(@"Variables/Collection", true, 0, true, false, null, null);
                }
            }

            public static string CollectionNumber
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Variables/CollectionNumber", true, 0, true, false, null, null);
                }
            }

            public static string CollectionCardCount
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Variables/CollectionCardCount", true, 0, true, false, null, null);
                }
            }

            public static string Name
            {
                get
                {
                    // Reads "Variables/Name", a key separate from "Common/Name", so the two can
                    // carry different text.
                    return LocalizationManager.GetTranslation(@"Variables/Name", true, 0, true, false, null, null);
                }
            }

            public static string Number
            {
                get
                {
                    return LocalizationManager.GetTranslation(@"Variables/Number", true, 0, true, false, null, null);
                }
            }

            public static string Set
            {
                get
                {
                    // The last getter in Variables and in the file. It follows the same fixed-key,
                    // fixed-argument pattern as all the others.
                    return LocalizationManager.GetTranslation(@"Variables/Set", true, 0, true, false, null, null);
                }
            }
        }

        /// <summary>
        /// Fills {[KEY]} markers in an already translated string with caller values bound by
        /// position. The Nth marker found in translation takes values[N], so the marker order in
        /// the translated text, not in any source language, decides which value goes where.
        /// translation must be non-null, since IndexOf is called on it directly. Example: "Card
        /// {[NUM]} of {[TOTAL]}" with ("3", "10") maps NUM to "3" and TOTAL to "10".
        /// </summary>
        public static string Process(string translation, params string[] values)
        {
            // Collects marker names in the order they appear, duplicates included. Their positions
            // are what pair them with values in the loop below.
            List<string> localizationKeyList = new List<string>();

            // Find all the transform keys in the string.
            for (int keyStartIndex = translation.IndexOf("{[", 0); keyStartIndex != -1; keyStartIndex = translation.IndexOf("{[", keyStartIndex + 2))
            {
                // The close marker is searched from the open marker's position onward, so only a
                // "]}" after this "{[" counts. In the example, "{[" at 5 finds "]}" at 10.
                int keyEndIndex = translation.IndexOf("]}", keyStartIndex);
                // An opening "{[" with no "]}" after it adds nothing, and no value slot is used
                // for it. The for-loop then moves on to look for the next "{[" after this one.
                if (keyEndIndex != -1)
                {
                    // Takes the text between the two-character markers. For "{[" at 5 and "]}" at
                    // 10, the substring starts at 7 with length 10 - 5 - 2 = 3, giving "NUM". A
                    // marker written as "{[]}" yields an empty name.
                    localizationKeyList.Add(translation.Substring(keyStartIndex + 2, keyEndIndex - keyStartIndex - 2));
                }
            }

            // Create a dictionary that matches the transform keys with the inputted replacement strings.
            Dictionary<string, object> localizationParamsManager = new Dictionary<string, object>();
            // Pairs names and values by index up to the shorter count. With three markers and two
            // values the third marker gets no entry. With zero values the dictionary stays empty.
            // Extra values beyond the markers are ignored.
            for (int i = 0; i < Mathf.Min(localizationKeyList.Count, values.Length); i++)   // Use the smaller count here in case they passed in more or less replacement strings than there are keys in the string.
            {
                // When the same name appears twice within the matched range, the first value
                // given for it is kept. A translation that repeats "{[NAME]}" therefore fills
                // every copy of it with that value.
                if (!localizationParamsManager.ContainsKey(localizationKeyList[i]))
                    localizationParamsManager.Add(localizationKeyList[i], values[i]);
            }

            // Passes translation by ref, so the helper replaces the local string in place, using
            // the name-to-value map built above. The rewritten string is what this method returns.
            LocalizationManager.ApplyLocalizationParams(ref translation, localizationParamsManager, true);

            // Returns the rewritten text. The caller's original string is not changed, because
            // translation here is a local copy of the reference that ApplyLocalizationParams
            // reassigns.
            return translation;
        }
    }
}
