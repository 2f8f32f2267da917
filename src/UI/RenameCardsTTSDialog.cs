/*
 * Dialog that lets the user pick a JSON file, hands its path to TTSCardsRenamer and reports the
 * result in a toast. Awake wires the three buttons, while Initialize fetches FileBrowser,
 * TTSCardsRenamer and InterfaceManager and clears the path, so Initialize must run before any
 * button is used. The rename button is enabled only when SetPath receives the path of an existing
 * file.
 */
using Atto;
using CardCreator.Logic;
using MaterialUI;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using System;

namespace CardCreator.UI
{
	public class RenameCardsTTSDialog : StackableDialog
	{
		/// <summary>
		/// Placeholder names that ApplyLocalizationParams replaces in the localized success and
		/// error messages, with the renamed card count and the path respectively.
		/// </summary>
		private static readonly string CARD_COUNT_TAG = "CARD_COUNT";
		private static readonly string PATH_PARAMETER_TAG = "PATH";

		#region Fields

		[SerializeField] private MaterialInputField pathInputField;
		[SerializeField] private MaterialButton pathButton;
		[SerializeField] private MaterialButton renameButton;
		[SerializeField] private MaterialButton closeButton;

		private FileBrowser fileBrowser;
		private TTSCardsRenamer cardsRenamer;
		private InterfaceManager interfaceManager;

		#endregion

		//================================================================================

		void Awake()
		{
			SubscribeListeners();
		}

		//================================================================================

		/// <summary>
		/// Initialize call after awakening.
		/// </summary>
		public void Initialize()
		{
			fileBrowser = Core.Get<FileBrowser>();
			cardsRenamer = Core.Get<TTSCardsRenamer>();
			interfaceManager = Core.Get<InterfaceManager>();

			SetPath(string.Empty);
		}

		/// <summary>
		/// Renames the cards.
		/// </summary>
		private void RenameCards()
		{
			// The path is read from the input field at click time, so it is whatever text the
			// field holds then, not necessarily the path last given to SetPath.
			string path = pathInputField.inputField.text;
			try
			{
				// On success the toast shows the returned count and the dialog hides; if the
				// renamer throws, the error is logged, a toast naming the path is shown and the
				// dialog stays open.
				int count = cardsRenamer.RenameCards(path);
				string successMessage = ScriptLocalization.Export.TabletopHelperSuccess;
				LocalizationManager.ApplyLocalizationParams(ref successMessage, new Dictionary<string, object> { { CARD_COUNT_TAG, count.ToString() } });
				interfaceManager.ShowToast(successMessage);
				Hide();
			}
			catch (Exception e)
			{
				Debug.LogError($"Error rename card TTS: {e.Message}");
				string errorMessage = ScriptLocalization.Export.TabletopHelperError;
				LocalizationManager.ApplyLocalizationParams(ref errorMessage, new Dictionary<string, object> { { PATH_PARAMETER_TAG, path } });
				interfaceManager.ShowToast(errorMessage);
			}
		}

		/// <summary>
		/// Sets the path
		/// </summary>
		/// <param name="path">The path.</param>
		private void SetPath(string path)
		{
			pathInputField.inputField.text = path;

			// File.Exists returns false for a missing file, an empty path or a directory, so in
			// each of these cases the button stays disabled.
			renameButton.interactable = File.Exists(path);
		}

		/// <summary>
		/// Searches the path.
		/// </summary>
		private void SearchPath()
		{
			// The browser opens in the Tabletop Simulator saved-objects folder inside the user's
			// Documents folder.
			string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/My Games/Tabletop Simulator/Saves/Saved Objects";
			fileBrowser.OpenFile(ScriptLocalization.Export.TabletopHelperInputPathTitle, "JSON|*.json", defaultPath, (reason, path) =>
			{
				// Only an Ok response updates the path; any other response leaves the field and
				// the button as they were.
				if (reason == FileBrowserResponseReason.Ok)
				{
					try
					{
						SetPath(path);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			});
		}

		/// <summary>
		/// Subscribes the listeners.
		/// </summary>
		private void SubscribeListeners()
		{
			pathButton.buttonObject.onClick.AddListener(SearchPath);
			renameButton.buttonObject.onClick.AddListener(RenameCards);
			closeButton.buttonObject.onClick.AddListener(Hide);
		}
	}
}
