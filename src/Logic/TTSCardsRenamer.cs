using CardCreator.Models;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Newtonsoft.Json.Linq;
using CardCreator.Services;

namespace CardCreator.Logic
{
	public class TTSCardsRenamer
	{
		public const string FILE_FORMAT = "JSON|*.json";
		/// <summary>
		/// This strips rich-text tags, quad tags, braced tokens not preceded by a zero-width space,
		/// and all whitespace, so "Fire Ball" becomes "FireBall".
		/// </summary>
		private static readonly Regex remove_Regex = new Regex(@"<b>|</b>|<i>|</i>|<size=.*?>|</size>|<color=.*?>|</color>|<material=.*?>|</material>|<quad name=([^\s]+?) size=(\d*\.?\d+%?) width=(\d*\.?\d+%?) />|(?<!\u200B){([^\s]+?)}|\s", RegexOptions.Singleline);

		/// <summary>
		/// Edits a file with TTS card data to replace the names of the cards.
		/// </summary>
		/// <param name="path"></param>
		/// <returns>Nubmer of renamed cards.</returns>
		public int RenameCards(string path)
		{
			//Gets names for the cards
			string[] names = this.GetCardNames();

			//Opens file
			JObject tts_saveData = JObject.Parse(File.ReadAllText(path));

			//Finds custom decks objects.
			var customDecks = tts_saveData["ObjectStates"].Where(o => o.Value<string>("Name") == "DeckCustom");

			//Order by TTS ids
			int i = 0;
			// Names are handed out in order across all custom decks, with cards in each deck
			// sorted by CardID, so the i-th card overall gets the i-th name.
			foreach(var customDeck in customDecks)
			{
				//Renames
				foreach(var card in customDeck["ContainedObjects"].OrderBy(c => c.Value<int>("CardID")))
				{
					//No more names to use
					if (i >= names.Length)
					{
						// This break only leaves the current deck; later decks are still visited
						// but each breaks at once.
						break;
					}

					//Renames card and keeps going
					card["Nickname"] = names[i];
					i++;
				}
			}

			//Writes all json to file.
			File.WriteAllText(path, tts_saveData.ToString());

			// The count is at most the number of names, even when the save file holds more cards.
			return i;
		}

		/// <summary>
		/// Gets current cards names.
		/// </summary>
		/// <returns>Array with names</returns>
		private string[] GetCardNames()
		{
			ExportManager exportManager = Atto.Core.Get<ExportManager>();

			//Gets names
			return exportManager.ExportCardData.ExportOutput.AllCards.Select(c =>
			{
				string name = null;

				CardInfo cardInfo = c.CardInfo;
				CardFormat format = c.CardFormat;
				CardPanel title = cardInfo.FindPanel(p => p.FormatPanelId == format.MainPanelId);

				// Cards without a main title panel keep a null name, which is then written as the
				// card's Nickname.
				if (title != null)
				{
					name = ((TextPanelContent)title.PanelContent).Text.Value;
					// An empty title text falls back to the format's default value for the main
					// panel.
					if (name == null) name = ((TextPanelContentFormat)format.GetPanel(format.MainPanelId).PanelContentFormat).DefaultValue;
					if (name != null) name = remove_Regex.Replace(name, "").Trim();
				}

				return name;
			}).ToArray();
		}
	}
}
