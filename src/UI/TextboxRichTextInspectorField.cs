/*
 * Toolbar for the rich-text textbox. Bold, italic, color and size wrap the selection recorded by
 * TextboxRichTextHelper in a Unity rich-text tag, and icons insert a brace token. After an edit,
 * the field is reselected, and one frame later the stored caret and selection are restored,
 * shifted right by the length of the inserted opening tag. Each tag insertion passes through
 * RemoveUnbalancedTags, which drops tags without a partner and pairs that enclose an odd number of
 * tags. Clear strips every angle-bracket tag.
 */
using System;
using CardCreator.Logic;
using CardCreator.Models;
using Atto;
using I2.Loc;
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine.UI;

namespace CardCreator.UI {
	public class TextboxRichTextInspectorField : MonoBehaviour {
		public InputField inputField;
		public TextboxRichTextHelper richTextHelper;
		InterfaceManager interfaceManager;

		void Start() {
			interfaceManager = Core.Get<InterfaceManager>();
		}

		public void Bold() {
			inputField.text = ApplyTag(inputField.text, "b");
			inputField.Select();
			// 3 is the length of the opening tag "<b>", so the selection keeps covering the same
			// characters.
			StartCoroutine(ReSelectInputField(3));
		}

		public void Italic() {
			inputField.text = ApplyTag(inputField.text, "i");
			inputField.Select();
			StartCoroutine(ReSelectInputField(3));
		}

		public void Color() {
			// The picker opens with black preselected; the chosen color reaches SetColor as a
			// callback.
			interfaceManager.OpenColorPickerWidget(UnityEngine.Color.black, SetColor);
		}

		public void Icon() {
			interfaceManager.OpenIconPickerDialog(null, (Icon icon) => {
				// Inserted at the selection start, clamped to the current text, without removing the
				// selection; the icon token is in braces, not angle brackets, so tag cleanup leaves
				// it alone.
				string tag = "{" + icon.Image.IconSetName + "/" + icon.Image.IconName + "}";
				inputField.text = inputField.text.Insert(Math.Min(richTextHelper.selectionStart, inputField.text.Length), tag);
				inputField.Select();
				StartCoroutine(ReSelectInputField(tag.Length));
			}, false);
		}

		public void Size() {
			// The prompt's answer is passed as a string to SetSize, which parses it.
			interfaceManager.OpenModalWindowPrompt(LocalizationManager.GetTranslation("Field/FontSize"), LocalizationManager.GetTranslation("Field/Size"), SetSize);
		}

		public void Clear() {
			// Calls RemoveTags with its default empty tag, which uses the pattern that matches
			// every angle-bracket tag; brace icon tokens survive.
			inputField.text = this.RemoveTags(inputField.text);
			inputField.Select();
		}

		/// <summary>
		/// Waits one frame before restoring the selection, since selecting the field in the same
		/// frame would override the positions set here. The offset is added to all three stored
		/// positions.
		/// </summary>
		IEnumerator ReSelectInputField(int offset) {
			yield return 0;
			inputField.caretPosition = richTextHelper.caretPosition + offset;
			inputField.selectionAnchorPosition = richTextHelper.selectionAnchorPosition + offset;
			inputField.selectionFocusPosition = richTextHelper.selectionFocusPosition + offset;
			inputField.ForceLabelUpdate();
		}

		void SetColor(UnityEngine.Color color) {
			inputField.text = ApplyTag(inputField.text, "color", "=" + color.ToHexadecimal());
			inputField.Select();
			// Shifts the restored selection by a fixed 17 characters.
			StartCoroutine(ReSelectInputField(17));
		}

		void SetSize(string input) {
			// Non-numeric or empty prompt input applies no tag.
			int size;
			if (!int.TryParse(input, out size)) {
				return;
			}
			inputField.text = ApplyTag(inputField.text, "size", "=" + size);
			inputField.Select();
			// Opening-tag length for the restored selection: for size 5 the tag is "<size=5>",
			// giving 8; for size 12 it is "<size=12>", giving 9.
			int length = 8 + (size < 10 ? 0 : 1);
			StartCoroutine(ReSelectInputField(length));
		}

		/// <summary>
		/// For the text "hello world", a selection at start 6 with length 5, and tag "b", the
		/// result is "hello &lt;b&gt;world&lt;/b&gt;". Empty text gets no tag but is still passed
		/// through the cleanup.
		/// </summary>
		string ApplyTag(string inputText, string tagId, string tagParameters = "") {
			string output = inputText;
			if (output.Length > 0) {
				// The stored selection is clamped to the current text, which may have shrunk since
				// it was recorded.
				int start = Math.Min(richTextHelper.selectionStart, output.Length);
				int length = Math.Min(richTextHelper.selectionLength, output.Length - start);
				string selection = output.Substring(start, length);
				output = output.Remove(start, length);
				var openingTag = "<" + tagId + tagParameters + ">";
				var closingTag = "</" + tagId + ">";
				output = output.Insert(start, openingTag + selection + closingTag);
			}
			output = RemoveUnbalancedTags(output);
			return output;
		}

		/// <summary>
		/// Matches tags with the lazy pattern &lt;.*?&gt;, so each match ends at the first '&gt;'.
		/// Every match starts as None. Opening tags are paired with their next same-named closing
		/// tag, and the tags between are marked Remove when they are odd in number. Incomplete
		/// pairs then lose their lone tag, and a pair with either side marked Remove loses both.
		/// For "&lt;b&gt;x&lt;/i&gt;y&lt;/b&gt;", "&lt;/i&gt;" lies alone between the b pair, has
		/// no opening tag, and is removed, leaving "&lt;b&gt;xy&lt;/b&gt;".
		/// </summary>
		string RemoveUnbalancedTags(string inputText) {
			string output = inputText;
			
			// Pattern for matching tags.
			string tagPattern = @"<.*?>";

			MatchCollection rawMatches = Regex.Matches(inputText, tagPattern);

			// This dictionary keeps track of which matches were found to be removed or kept.
			var matchActions = new Dictionary<Match, MatchAction>();
			for (int i = 0; i < rawMatches.Count; i++) {
				matchActions.Add(rawMatches[i], MatchAction.None);
			}

			// This list holds pairs of closing and opening tags.
			var matchPairs = new List<TagMatchPair>();

			for (int i = 0; i < rawMatches.Count; i++) {
				Match match = rawMatches[i];

				// Opening tag
				if (IsOpeningTag(match)) {
					var openingMatch = match;
					var closingMatch = GetClosingTag(openingMatch, rawMatches);
					int openingIndex = i;
					int closingIndex = GetMatchIndex(closingMatch, rawMatches);
					// A pair is recorded even when closingMatch is null; the final pass treats it
					// as incomplete and removes the opening tag.
					matchPairs.Add(new TagMatchPair(openingMatch, closingMatch));
					
					// Keep tags if none are explicitly marked for removal.
					if (matchActions.ContainsKey(openingMatch) && matchActions[openingMatch] == MatchAction.None) {
						matchActions[openingMatch] = MatchAction.Keep;
					}
					if (closingMatch != null && matchActions.ContainsKey(closingMatch) && matchActions[closingMatch] == MatchAction.None) {
						matchActions[closingMatch] = MatchAction.Keep;
					}

					// An uneven number of tags between the pair of tags. Mark them for removal.
					if ((closingIndex - openingIndex - 1) % 2 == 1) {
						for (int j = openingIndex + 1; j < closingIndex; j++) {
							// Do not flag an already kept match for removal.
							if (matchActions[rawMatches[j]] == MatchAction.None) {
								matchActions[rawMatches[j]] = MatchAction.Remove;
							}
						}
					}
				}

				// Closing tag.
				else {
					var openingMatch = GetOpeningTag(match, rawMatches);
					var closingMatch = match;
					// A closing tag that belongs to a pair already recorded from its opening tag
					// is not added again.
					var matchPair = matchPairs.Find(x => x.openingTag == openingMatch);
					if (matchPair == null) {
						matchPairs.Add(new TagMatchPair(openingMatch, closingMatch));
					}
				}
			}

			// Decide what to do with remaining pairs.
			// Some pairs could be left incomplete if one of the tags is unbalanced. Should be marked for removal.
			for (int i = 0; i < matchPairs.Count; i++) {
				var matchPair = matchPairs[i];
				if (!matchPair.isComplete) {
					var match = matchPair.GetUnbalancedTag();
					matchActions[match] = MatchAction.Remove;
				}
				else if (matchActions[matchPair.openingTag] == MatchAction.Remove || matchActions[matchPair.closingTag] == MatchAction.Remove) {
					matchActions[matchPair.openingTag] = MatchAction.Remove;
					matchActions[matchPair.closingTag] = MatchAction.Remove;
				}
			}

			// Remove tags.

			for (int i = rawMatches.Count - 1; i >= 0; i--) {
				var match = rawMatches[i];
				if (matchActions[match] == MatchAction.Remove) {
					output = output.Remove(match.Index, match.Length);
				}
			}
			return output;
		}

		bool IsOpeningTag(Match match) {
			return !match.Value.StartsWith("</");
		}

		string GetTagNameFromMatch(Match match) {
			// For "<color=#...>" or "</color>" this yields "color"; a parameter after '=' is cut
			// off.
			return match.Value.Replace("</", "").Replace("<", "").Replace(">", "").Split('=')[0];
		}

		int GetMatchIndex(Match match, MatchCollection collection) {
			for (int i = 0; i < collection.Count; i++) {
				if (collection[i] == match) {
					return i;
				}
			}
			return -1;
		}
		Match GetClosingTag(Match openingMatch, MatchCollection collection) {
			bool activated = false;
			string openingMatchName = this.GetTagNameFromMatch(openingMatch);

			for (int i = 0; i < collection.Count; i++) {
				Match match = collection[i];
				// The same-named closing tag nearest after the opening tag wins; the name is
				// matched as a prefix of the tag text.
				if (activated && match.Value.StartsWith("</" + openingMatchName)) {
					return match;
				}
				if (match == openingMatch) {
					activated = true;
				}
			}
			return null;
		}

		Match GetOpeningTag(Match closingMatch, MatchCollection collection) {
			bool activated = false;
			string closingMatchName = this.GetTagNameFromMatch(closingMatch);

			// Scans backwards, so the same-named opening tag nearest before the closing tag is
			// returned.
			for (int i = collection.Count - 1; i >= 0; i--) {
				Match match = collection[i];
				if (activated && match.Value.StartsWith("<" + closingMatchName)) {
					return match;
				}
				if (match == closingMatch) {
					activated = true;
				}
			}
			return null;
		}

		string RemoveTags(string inputString, string tag = "") {
			// With a tag name, only opening and closing tags that start with that name are
			// matched.
			string specificTagPattern = "</?" + tag + ".*?>";
			if (tag == "") {
				specificTagPattern = "<.*?>";
			}
			return Regex.Replace(inputString, specificTagPattern, string.Empty);
		}

		class TagMatchPair {
			public Match openingTag;
			public Match closingTag;

			public TagMatchPair(Match opening, Match closing) {
				openingTag = opening;
				closingTag = closing;
			}

			public bool isComplete {
				get { return openingTag != null && closingTag != null; }
			}

			/// <summary>
			/// Returns whichever side is present when the other is null; it returns null for
			/// complete pairs.
			/// </summary>
			public Match GetUnbalancedTag() {
				if (isComplete) {
					return null;
				}
				if (openingTag != null) {
					return openingTag;
				}
				if (closingTag != null) {
					return closingTag;
				}
				return null;
			}
		}

		/// <summary>
		/// None means a match has not been decided yet. Keep stops later passes from marking a
		/// match as a stray inner tag, but the final pass can still remove a kept tag together with
		/// its partner.
		/// </summary>
		enum MatchAction {
			None,
			Remove,
			Keep
		}
	}
}
