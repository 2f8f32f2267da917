using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using MaterialUI;
using UnityEngine;
using Atto;
using CardCreator.Models;
using CardCreator.UI;



namespace CardCreator.Logic {
	/**
	 * Contains methods and other information related to editing collection CSV files.
	 */
	public static class CSVManager {
		/**
		 * Exports a card set to a CSV file inside the project directory. 
		 * The file name is automatically generated based on the names of the project and card set.
		 */
		public static void ExportCSV(CardSet cardSet) {
			// Exporting requires a saved project, because the output folder sits next to the save
			// file.
			ProjectManager projectManager = Core.Get<ProjectManager>();
			InterfaceManager interfaceManager = Core.Get<InterfaceManager>();

			if (projectManager.CurrentSaveFile == null) {
				interfaceManager.ShowToast(I2.Loc.ScriptLocalization.Project.SaveFirst);
			} else {
				DialogProgress dialog = interfaceManager.ShowCircularLoadingDialog("", false);
				// The export runs only once the spinner has finished appearing, so the loading
				// dialog is visible before the synchronous write blocks.
				dialog.callbackShowAnimationOver = () => {
					try {
						string csv = InternalExportCsv(cardSet);

						// Files land in "output/<current time>/csv" beside the save file.
						// CreateDirectory does nothing when a folder already exists.
						string projectParentFolder = projectManager.CurrentSaveFile.Directory.FullName + "/output";
						Directory.CreateDirectory(projectParentFolder);
						projectParentFolder += "/" + DateTime.Now.ToFileFriendlyFormat();
						Directory.CreateDirectory(projectParentFolder);
						projectParentFolder += "/csv";
						Directory.CreateDirectory(projectParentFolder);

						// Each invalid file-name character becomes "_". An empty project name
						// falls back to the localized "Unnamed" text.
						string projectName = ExcelCSVUtil.ReplaceInvalidFileNameChars(projectManager.Name);
						projectName = string.IsNullOrEmpty(projectName) ? I2.Loc.ScriptLocalization.Common.Unnamed : projectName;
						string cardSetName = ExcelCSVUtil.ReplaceInvalidFileNameChars(cardSet.Name);
						string fileName = projectName + " - " + cardSetName;

						// WriteAllText replaces any file of the same name in this folder.
						File.WriteAllText(projectParentFolder + "/" + fileName + ".csv", csv);
						// Opens the csv folder in the system file browser.
						Process.Start(new ProcessStartInfo {FileName = projectParentFolder, UseShellExecute = true, Verb = "open"});
					} catch (Exception ex) {
						UnityEngine.Debug.LogException(ex);
						interfaceManager.ShowToast(I2.Loc.ScriptLocalization.Project.CSVExportError);
					} finally {
						// Runs on success and failure alike, so the dialog never stays open.
						dialog.Hide();
					}
				};
				dialog.ShowModal();
			}
		}
		/**
		 * Imports a card set from a CSV file chosen by the user.
		 */
		public static void ImportCSV(CardSet cardSet) {
			FileBrowser fileBrowser = Core.Get<FileBrowser>();
			InterfaceManager interfaceManager = Core.Get<InterfaceManager>();
			DialogProgress dialog = interfaceManager.ShowCircularLoadingDialog("", true);
			// Clears the reference once the hide animation ends.
			dialog.callbackHideAnimationOver = () => dialog = null;
			fileBrowser.OpenFile(I2.Loc.ScriptLocalization.Project.CSVOpenTitle, I2.Loc.ScriptLocalization.Project.CSVOpenFilter, (reason, path) => {
				if (reason == FileBrowserResponseReason.Ok) {
					try {
						// FileShare.ReadWrite lets the file open while another program, such as a
						// spreadsheet editor, still holds it open for writing.
						using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
							using (StreamReader reader = new StreamReader(stream)) {
								CsvParser csv = new CsvParser(reader, ',', '"');
								InternalImportCsv(cardSet, csv);
							}
						}
					} catch (Exception ex) {
						UnityEngine.Debug.LogException(ex);
						interfaceManager.ShowToast(I2.Loc.ScriptLocalization.Project.CSVImportError);
					} finally {
						// Runs after success or failure, so rows applied before an exception also
						// show on screen.
						ExcelCSVUtil.RefreshCollectionScreen();
					}
				}
				// Reached for every browser response, including cancel.
				dialog.Hide();
			});
		}
		/**
		 * Generates a CSV string using the provided card set.
		 */
		private static string InternalExportCsv(CardSet cardSet) {
			StringBuilder sb = new StringBuilder();

			ProjectManager projectManager = Core.Get<ProjectManager>();
			CollectionManager collectionManager = Core.Get<CollectionManager>();
			InterfaceManager interfaceManager = Core.Get<InterfaceManager>();

			// Panels without a name are left out of both the header and the rows. The same names
			// are matched again on import.
			CardFormat blueprint = projectManager.Formats.Find(b => b.Id == cardSet.BlueprintId);
			List<FormatPanel> blueprintPanels = blueprint.SortedPanels;

			List<FormatPanel> blueprintExportedPanels = new List<FormatPanel>();
			for (int j = 0; j < blueprintPanels.Count; j++) {
				if (!string.IsNullOrEmpty(blueprintPanels[j].PanelName)) {
					blueprintExportedPanels.Add(blueprintPanels[j]);
				}
			}

			// Write CSV headers:
			sb.Append(SerializeCsvField("amount"));
			for (int j = 0; j < blueprintExportedPanels.Count; j++) {
				sb.Append(SerializeCsvField(blueprintExportedPanels[j].PanelName));
			}
			// Every field ends with a comma, so each line ends in one. Import drops the empty last
			// header cell this produces.
			sb.AppendLine();

			// Write CSV data:
			foreach (CardInfo card in cardSet.CardList) {
				sb.Append(SerializeCsvField(card.Amount.ToString()));
				for (int j = 0; j < blueprintExportedPanels.Count; j++) {
					CardPanel panel = card.FindPanel(p => p.FormatPanelId == blueprintExportedPanels[j].Id);

					if (panel != null) {
						sb.Append(SerializeCsvField(ExcelCSVUtil.GetPanelData(panel.PanelContent)));
					} else {
						// An empty field keeps the later values under their headers.
						sb.Append(SerializeCsvField(""));
					}
				}
				sb.AppendLine();
			}

			return sb.ToString();
		}
		/**
		 * Takes a provided card set and CSV data and applies it to the card set.
		 * If a card has the same ID as one of the CSV lines, then it's applied to the existing card.
		 * Otherwise a new card is created using the blueprint information and the CSV data. 
		 */
		private static void InternalImportCsv(CardSet cardSet, CsvParser csv) {
			ProjectManager projectManager = Core.Get<ProjectManager>();
			CollectionManager collectionManager = Core.Get<CollectionManager>();

			CardFormat blueprint = projectManager.Formats.Find(b => b.Id == cardSet.BlueprintId);
			bool amountSet = false;
			// Only perform ID setting if the feature is enabled, and the panel is actually enabled.
			bool hasBlueprintId = blueprint.MainPanelId != Guid.Empty && blueprint.GetPanel(blueprint.MainPanelId) != null;
			// Header and ID comparisons ignore case through ToLower.
			string idPanelName = hasBlueprintId ? blueprint.GetPanel(blueprint.MainPanelId).PanelName.ToLower() : "";
			int idValue = -1;
			IList<string> header = csv.ReadRow();
			// Trailing comma from export: "amount,Name," reads as ["amount","Name",""], and the ""
			// is dropped.
			if (header.Count >= 1 && string.IsNullOrEmpty(header[header.Count - 1])) {
				header.RemoveAt(header.Count - 1);
			}
			for (int i = 0; i < header.Count; i++) {
				header[i] = header[i].ToLower();
				// If several columns share the ID panel's name, the first one is used.
				if (idValue < 0 && header[i] == idPanelName) {
					idValue = i;
				}
			}
			// The amount is recognized only as the first column.
			if (header[0] == "amount") {
				amountSet = true;
			}

			IList<string> rowValues = null;
			while (csv.TryReadRow(out rowValues)) {
				// Rows with fewer fields than the header are skipped entirely. Extra fields beyond
				// the header are ignored.
				if (rowValues.Count >= header.Count) {
					for (int j = 0; j < header.Count; j++) {
						rowValues[j] = rowValues[j].Replace("\r", "");
					}

					// Check if there's a card with the exact same ID value. 
					// If there isn't, then create a new card using the blueprint information.
					bool createdNewCard = false;
					CardInfo card = null;
					// idValue is -1 if the feature is disabled.
					string rowFieldIDValue = "";
					if (hasBlueprintId && idValue >= 0) {
						rowFieldIDValue = rowValues[idValue].ToLower();
						// Empty rows are ignored in a sense by checking for the ID, assuming they don't match any card.
						if (!string.IsNullOrEmpty(rowFieldIDValue)) {
							// Takes the first card whose ID panel text equals the row's ID,
							// ignoring case.
							card = cardSet.CardList.Find(c => {
								IPanelContent content = c.FindPanel(p => p.FormatPanelId == blueprint.MainPanelId)?.PanelContent;
								string uid = ExcelCSVUtil.GetPanelData(content).ToLower();

								return content != null && uid == rowFieldIDValue;
							});
						}
					}

					if (card == null) {
						List<CardLayer> frontLayers = ExcelCSVUtil.CopyBlueprintLayerInfo(blueprint.FrontLayers);
						List<CardLayer> backLayers = ExcelCSVUtil.CopyBlueprintLayerInfo(blueprint.BackLayers);

						createdNewCard = true;
						// A new card starts with amount 1 and a fresh copy of the layout's layers.
						card = new CardInfo(Guid.NewGuid(), cardSet.Id, blueprint.Id, 1, frontLayers, backLayers);
						cardSet.CardList.Add(card);
					}

					// Set the amount for the card.
					int amount = card.Amount;
					if (amountSet && int.TryParse(rowValues[0], out int parsedAmount)) {
						// Clamped to 0..99, so "150" becomes 99 and "-3" becomes 0.
						amount = Math.Min(Math.Max(parsedAmount, 0), 99);
					}
					card.Amount = amount;

					for (int i = 0; i < header.Count; i++) {
						// On the amountSet scenario, we want to ignore the first column as it's always the amount and not a panel.
						if (i == 0 && amountSet) {
							continue;
						}

						// Assign values for each panel.
						// If validation on the ID field is enabled, we want to ignore the ID field when the card already existed.
						if (!createdNewCard && i == idValue) {
							continue;
						}

						string panelName = header[i].ToLower();
						if (!string.IsNullOrEmpty(panelName)) {
							// Every panel whose layout name matches the column receives the value,
							// so panels that share a name all change.
							card.ForeachPanel(p => {
								FormatPanel blueprintPanel = blueprint.GetPanel(p.FormatPanelId);
								if (blueprintPanel.PanelName.ToLower() == panelName) {
									ExcelCSVUtil.SetPanelData(p.PanelContent, blueprintPanel.PanelContentFormat, rowValues[i]);
								}
							});
						}
					}
				}
			}
		}
		/**
		 * Serializes the provided data according to CSV standards.
		 */
		private static string SerializeCsvField(string data) {
			// Quotes are added for commas, newlines or quotes. Inner quotes are doubled, so a,"b"
			// becomes "a,""b""".
			bool requiresQuotes = data.Contains(",") || data.Contains("\n") || data.Contains("\"");
			// Carriage returns (\r) mess up CSV files so we remove them here.
			data = data.Replace("\r", "");
			return (requiresQuotes ? "\"" + data.Replace("\"", "\"\"") + "\"" : data) + ",";
		}
	}
}
