/*
 * Exports the project's card collection to an .xlsx workbook and imports such a workbook back into
 * the collection. Export builds one worksheet per card set, named "blueprint@set". Each sheet has
 * a header row of "amount" followed by the blueprint's named panels, then one row per card. The
 * workbook is saved under the save file's directory and that folder is then opened through the
 * shell. Import reads each worksheet whose name splits into a blueprint name and a card set name,
 * finds or creates the matching card set, and either updates the existing card that each row
 * identifies by its main panel value or creates a new card. Both public entry points run behind a
 * loading dialog and report failures as toasts instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Atto;
using CardCreator.Models;
using ClosedXML.Excel;
using I2.Loc;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CardCreator.Logic
{
    public static class ExcelManager
    {
        /// <summary>
        /// Exporting requires a saved project, because the output folder is placed next to the save
        /// file. The actual work runs in callbackShowAnimationOver, so it starts only once the
        /// dialog is fully shown, and the finally block hides the dialog whether the export
        /// succeeds or fails.
        /// </summary>
        public static void ExportExcel()
        {
            ProjectManager projectManager = Core.Get<ProjectManager>();
            InterfaceManager interfaceManager = Core.Get<InterfaceManager>();

            if (projectManager.CurrentSaveFile == null)
            {
                interfaceManager.ShowToast(ScriptLocalization.Project.SaveFirst);
                return;
            }

            MaterialUI.DialogProgress dialog = interfaceManager.ShowCircularLoadingDialog("", false);
            dialog.callbackShowAnimationOver = () =>
            {
                try
                {
                    XLWorkbook xLWorkbook = InternalExportExcel();

                    // InternalExportExcel skips every card set whose sheet name is rejected, so
                    // the workbook can end up empty; in that case nothing is written and the user
                    // gets a toast.
                    if (xLWorkbook.Worksheets.Count <= 0)
                    {
                        Debug.Log("No worksheets in the final Excel, export canceled");
                        interfaceManager.ShowToast(ScriptLocalization.Project.ExcelNoWS);
                    }
                    else
                    {
                        // The resulting path is <save dir>/output/<timestamp>/excel, so each
                        // export lands in a fresh timestamped folder and never overwrites an
                        // earlier one.
                        string outputPath = projectManager.CurrentSaveFile.Directory.FullName + "/output";
                        Directory.CreateDirectory(outputPath);
                        outputPath += "/" + DateTime.Now.ToFileFriendlyFormat();
                        Directory.CreateDirectory(outputPath);
                        outputPath += "/excel";
                        Directory.CreateDirectory(outputPath);
                        // The file name comes from the project name with invalid characters
                        // replaced; an empty result falls back to the localized "Unnamed" text.
                        string filename = ExcelCSVUtil.ReplaceInvalidFileNameChars(projectManager.Name);
                        filename = string.IsNullOrEmpty(filename) ? ScriptLocalization.Common.Unnamed : filename;
                        xLWorkbook.SaveAs(outputPath + "/" + filename + ".xlsx");
                        xLWorkbook.Dispose();

                        // This opens the containing folder through the shell, not the .xlsx file
                        // itself.
                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            FileName = outputPath,
                            UseShellExecute = true,
                            Verb = "open"
                        };
                        Process.Start(startInfo);
                    }
                }
                catch (Exception e)
                {
                    // Any exception from building, saving or opening the folder ends up here and
                    // is shown as a single generic export error.
                    Debug.LogException(e);
                    interfaceManager.ShowToast(ScriptLocalization.Project.ExcelExportError);
                }
                finally
                {
                    dialog.Hide();
                }
            };
            dialog.ShowModal();
        }

        /// <summary>
        /// The loading dialog is shown before the file browser opens. Its hide callback clears the
        /// captured dialog variable once the hide animation has finished.
        /// </summary>
        public static void ImportExcel()
        {
            FileBrowser fileBrowser = Core.Get<FileBrowser>();
            InterfaceManager interfaceManager = Core.Get<InterfaceManager>();

            MaterialUI.DialogProgress dialog = interfaceManager.ShowCircularLoadingDialog("", true);
            dialog.callbackHideAnimationOver = () => dialog = null;

            fileBrowser.OpenFile(
                ScriptLocalization.Project.ExcelOpenTitle,
                ScriptLocalization.Project.ExcelOpenFilter,
                (reason, path) =>
                {
                    if (reason == FileBrowserResponseReason.Ok)
                    {
                        try
                        {
                            InternalImportExcel(path);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                            interfaceManager.ShowToast(ScriptLocalization.Project.ExcelImportError);
                        }
                        finally
                        {
                            // The collection screen is refreshed even when the import throws, so
                            // any sets or cards added before the failure still appear.
                            ExcelCSVUtil.RefreshCollectionScreen();
                        }
                    }
                    // The dialog is hidden for every browser response, including cancel, and not
                    // only after an import.
                    dialog.Hide();
                });
        }

        /// <summary>
        /// Panels with an empty PanelName are left out, and the rest keep the blueprint's
        /// SortedPanels order. For example, panels "Title", an unnamed one and "Cost" give the
        /// header row A1 "amount", B1 "Title", C1 "Cost".
        /// </summary>
        private static XLWorkbook InternalExportExcel()
        {
            XLWorkbook xLWorkbook = new XLWorkbook(XLEventTracking.Disabled);
            ProjectManager projectManager = Core.Get<ProjectManager>();
            CollectionManager collectionManager = Core.Get<CollectionManager>();
            InterfaceManager interfaceManager = Core.Get<InterfaceManager>();

            foreach (CardSet cardSet in collectionManager.CardCollection.CardSetList)
            {
                CardFormat blueprint = projectManager.Formats.Find(b => b.Id == cardSet.BlueprintId);
                List<FormatPanel> allPanels = blueprint.SortedPanels;
                List<FormatPanel> blueprintExportedPanels = new List<FormatPanel>();

                for (int i = 0; i < allPanels.Count; i++)
                {
                    if (!string.IsNullOrEmpty(allPanels[i].PanelName))
                    {
                        blueprintExportedPanels.Add(allPanels[i]);
                    }
                }

                // 1) create a worksheet with the card set name
                string worksheetName = "";
                // For example, blueprint "Base" with card set "Core" gives the sheet name
                // "Base@Core"; InternalImportExcel splits names of this shape back apart.
                worksheetName = blueprint.Name + "@" + cardSet.Name;

                // 2.1) check worksheet name length, must be 31 chars or less
                if (worksheetName.Length >= 31)
                {
                    Debug.Log("ERROR: \"" + worksheetName + "\" worksheet name is too long (>= 31 characters)");
                    interfaceManager.ShowToast(
                        ScriptLocalization.Process(ScriptLocalization.Project.ExcelWSTooLong, worksheetName));

                    continue;
                }

                // 2.2) detect invalid chars :\/?*[] for worksheet name
                if (RemoveInvalidWorksheetNameChars(worksheetName).Length != worksheetName.Length)
                {
                    Debug.Log("ERROR: \"" + worksheetName + "\" worksheet name contains invalid characters ([ ] * / \\ ? :)");
                    interfaceManager.ShowToast(
                        ScriptLocalization.Process(ScriptLocalization.Project.ExcelWSInvalid, worksheetName));

                    continue;
                }

                // 2.3) check for worksheets with duplicated name
                IXLWorksheet xlWorksheet = null;
                // When two sets produce the same sheet name, the first one is exported and each
                // later one is skipped with a warning.
                if (xLWorkbook.TryGetWorksheet(worksheetName, out xlWorksheet))
                {
                    Debug.Log("WARNING: Two or more cardsets share the same name: " + worksheetName);
                    interfaceManager.ShowToast(
                        ScriptLocalization.Process(ScriptLocalization.Project.ExcelDuplicatedName, worksheetName));

                    continue;
                }
                else
                {
                    // 3) create worksheet
                    xlWorksheet = xLWorkbook.AddWorksheet(worksheetName);
                    xlWorksheet.Cell(1, 1).Value = "amount";

                    for (int j = 0; j < blueprintExportedPanels.Count; j++)
                    {
                        xlWorksheet.Cell(1, j + 2).Value = blueprintExportedPanels[j].PanelName;
                    }

                    // Card rows start at row 2, below the header. Panel columns are offset by 2
                    // because column 1 holds the amount, and a cell stays empty when the card has
                    // no panel for that column.
                    int k = 2;
                    foreach (CardInfo cardInfo in cardSet.CardList)
                    {
                        xlWorksheet.Cell(k, 1).Value = cardInfo.Amount;

                        for (int i = 0; i < blueprintExportedPanels.Count; i++)
                        {
                            CardPanel panel = cardInfo.FindPanel(p => p.FormatPanelId == blueprintExportedPanels[i].Id);
                            if (panel != null)
                            {
                                xlWorksheet.Cell(k, i + 2).Value = ExcelCSVUtil.GetPanelData(panel.PanelContent);
                            }
                        }

                        k++;
                    }
                }
            }

            return xLWorkbook;
        }

        private static void InternalImportExcel(string excelPath)
        {
            ProjectManager projectManager = Core.Get<ProjectManager>();
            CollectionManager collectionManager = Core.Get<CollectionManager>();
            InterfaceManager interfaceManager = Core.Get<InterfaceManager>();

            // FileShare.ReadWrite allows the workbook to be opened even while another process has
            // it open for writing.
            using (FileStream fileStream = new FileStream(excelPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (XLWorkbook xLWorkbook = new XLWorkbook(fileStream, XLEventTracking.Disabled))
            {
                foreach (IXLWorksheet worksheet in xLWorkbook.Worksheets)
                {
                    // 1) parse sheet name (BlueprintName@CardSetName)
                    string blueprintName = "";
                    string cardSetName = "";
                    // The name is split on '@' if it contains one, otherwise on '#'. Names that
                    // split into anything other than two non-empty parts are ignored; for example
                    // "Sheet1", "Base@" and "A@B@C" are all skipped.
                    string[] names = worksheet.Name.Contains("@") ? worksheet.Name.Split('@') : worksheet.Name.Split('#');

                    if (names.Length == 2)
                    {
                        blueprintName = names[0];
                        cardSetName = names[1];
                    }

                    if (string.IsNullOrEmpty(blueprintName) || string.IsNullOrEmpty(cardSetName))
                    {
                        Debug.Log("Excel import warning - Ignoring worksheet: " + worksheet.Name);
                        continue;
                    }

                    // 2) disable autofilter, if any
                    worksheet.AutoFilter.Clear();
                    worksheet.SetAutoFilter(false);

                    // 3) find blueprint
                    var blueprint = projectManager.Formats.Find(b => b.Name == blueprintName);
                    if (blueprint == null)
                    {
                        Debug.Log("Excel import error - Blueprint name not found: " + blueprintName);
                        interfaceManager.ShowToast(
                            ScriptLocalization.Process(ScriptLocalization.Project.ExcelBlueprintInvalid, blueprintName));

                        continue;
                    }

                    // 4) find cardset or create a new one
                    var cardSet = collectionManager.CardCollection.FindCardSet(c => c.Name == cardSetName && c.BlueprintId == blueprint.Id);

                    if (cardSet == null)
                    {
                        cardSet = new CardSet(cardSetName, Guid.NewGuid(), blueprint.Id, new List<CardInfo>());
                        collectionManager.CardCollection.CardSetList.Add(cardSet);
                    }

                    // 5) import cardset
                    InternalImportCardSet(blueprint, cardSet, worksheet);
                }
            }
        }

        /// <summary>
        /// The header row is read once into lower-cased names indexed by position, and that same
        /// position is used to read each data row. Rows are processed from just below the header
        /// and stop at the first empty row.
        /// </summary>
        private static void InternalImportCardSet(CardFormat blueprint, CardSet cardSet, IXLWorksheet worksheet)
        {
            // metadata
            bool hasAmountColumn = false;
            // Matching rows to existing cards works only when the blueprint's main panel id is set
            // and resolves to a panel; the id column is the header equal to that panel's name,
            // compared case-insensitively.
            bool useIdField = blueprint.MainPanelId != Guid.Empty && blueprint.GetPanel(blueprint.MainPanelId) != null;
            string idCollumnName = useIdField ? blueprint.GetPanel(blueprint.MainPanelId).PanelName.ToLower() : "";
            int idCollumn = -1;

            // metadata cache
            IXLRangeRow firstRow = worksheet.FirstRow().RowUsed(XLCellsUsedOptions.AllContents);
            IXLCells firstRowCells = firstRow.Cells();
            List<string> panelNames = new List<string>();
            int index = 0;

            foreach (var c in firstRowCells)
            {
                string panelName = c.GetString().ToLower();
                panelNames.Add(panelName);

                // Only the first header equal to the main panel name becomes the id column.
                if (idCollumn < 0 && panelName == idCollumnName)
                {
                    idCollumn = index;
                }
                index++;
            }

            // check for amount column
            if (panelNames[0] == "amount")
            {
                hasAmountColumn = true;
            }

            for (var cardRow = firstRow.RowBelow(); !cardRow.IsEmpty(); cardRow = cardRow.RowBelow())
            {
                IXLCells cardInfoCells = cardRow.Cells();
                bool shouldAppend = false;
                CardInfo cardInfo = null;

                // try find card info with same id
                if (useIdField && idCollumn >= 0)
                {
                    int i = 0;
                    string rowFieldIDValue = "";
                    foreach (var c in cardInfoCells)
                    {
                        if (i++ == idCollumn)
                        {
                            rowFieldIDValue = c.GetString().ToLower();
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(rowFieldIDValue))
                    {
                        cardInfo = cardSet.CardList.Find(c => {
                            IPanelContent panelContent = c.FindPanel(p => p.FormatPanelId == blueprint.MainPanelId)?.PanelContent;
                            string panelData = ExcelCSVUtil.GetPanelData(panelContent).ToLower();
                            return panelContent != null && panelData == rowFieldIDValue;
                        });
                    }
                }

                // if no card info found, create a new one
                if (cardInfo == null)
                {
                    // A new card gets copies of the blueprint's front and back layers and an
                    // amount of 1. shouldAppend marks the card as new so that its id column is
                    // written later.
                    List<CardLayer> newCardFrontLayerInfo = ExcelCSVUtil.CopyBlueprintLayerInfo(blueprint.FrontLayers);
                    List<CardLayer> newCardBackLayerInfo = ExcelCSVUtil.CopyBlueprintLayerInfo(blueprint.BackLayers);
                    shouldAppend = true;

                    cardInfo = new CardInfo(Guid.NewGuid(), cardSet.Id, blueprint.Id, 1, newCardFrontLayerInfo, newCardBackLayerInfo);
                    cardSet.CardList.Add(cardInfo);
                }

                // The amount starts from the card's current value, and only the first cell is
                // checked. An integer there is clamped to 0..99, so 150 becomes 99 and -3 becomes
                // 0; a non-integer leaves the amount unchanged.
                int amount = cardInfo.Amount;
                if (hasAmountColumn)
                {
                    foreach (var c in cardInfoCells)
                    {
                        if (!c.TryGetValue(out int parsedAmount))
                        {
                            break;
                        }
                        amount = Mathf.Min(Mathf.Max(parsedAmount, 0), 99);
                        break;
                    }
                }
                cardInfo.Amount = amount;

                // read entries and apply changes
                int cell = 0;
                foreach (var c in cardInfoCells)
                {
                    // The amount column is always skipped. The id column is skipped only for
                    // existing cards, because it already matches; for new cards it is written so
                    // the main panel gets its value.
                    if ((cell == 0 && hasAmountColumn) || (!shouldAppend && cell == idCollumn))
                    {
                        cell++;
                        continue;
                    }

                    string panelName = panelNames[cell].ToLower();
                    // Reading stops at the first cell whose header is empty, so columns to its
                    // right are ignored.
                    if (string.IsNullOrEmpty(panelName))
                    {
                        break;
                    }
                    // The cell text is written to every panel of the card whose blueprint panel
                    // name matches the header, ignoring case, using that panel's content format.
                    cardInfo.ForeachPanel(p =>
                    {
                        FormatPanel panel = blueprint.GetPanel(p.FormatPanelId);
                        if (panel.PanelName.ToLower() == panelName)
                        {
                            ExcelCSVUtil.SetPanelData(p.PanelContent, panel.PanelContentFormat, c.GetString());
                        }
                    });
                    cell++;
                }
            }
        }

        public static string RemoveInvalidWorksheetNameChars(string filename)
        {
            // Splitting on each forbidden character and joining the pieces back together drops
            // those characters, so "a[b]?" becomes "ab".
            return string.Concat(filename.Split(':', '\\', '/', '?', '*', '[', ']'));
        }
    }
}
