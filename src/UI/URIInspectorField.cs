/*
 * Inspector field for an image path. The path is typed into a MaterialInputField or picked with
 * the search button's file browser. Ending an edit shows a loading indicator while TextureManager
 * tries to load the typed value, then passes the text on. A browsed path goes to the text box and
 * straight to OnEndEdit. If a project is open, the DefaultFolder prefix of a browsed path is
 * swapped for a placeholder.
 */
using System;
using CardCreator.Logic;
using Atto;
using I2.Loc;
using MaterialUI;
using CardCreator.UnityEvents;
using UnityEngine;

namespace CardCreator.UI {

	/// <summary>
	/// URI input field for the inspector panel.
	/// </summary>
	public class URIInspectorField : InspectorField {
		[SerializeField]
		private MaterialInputField inputField;
		[SerializeField]
		private MaterialButton searchButton;
		[SerializeField]
		private CircularProgressIndicator loadingIndicator;

		private FileBrowser fileBrowser;
		private TextureManager textureManager;

		public override InspectorFieldType FieldType {
			get { return InspectorFieldType.TextInput; }
		}

		public int CharacterLimit {
			get {
				return inputField.characterLimit;
			}
			set {
				inputField.characterLimit = value;
			}
		}

		public string Text {
			get {
				return inputField.inputField.text;
			}
			set {
				inputField.inputField.text = value;
			}
		}

		public string HintText {
			get {
				return inputField.hintText;
			}
			set {
				inputField.hintText = value;
			}
		}

		private StringEvent onValueChanged = new StringEvent();
		public StringEvent OnValueChanged {
			get { return onValueChanged; }
		}

		private StringEvent onEndEdit = new StringEvent();
		public StringEvent OnEndEdit {
			get { return onEndEdit; }
		}

		public string DefaultFolder { get; set; }

		private void Awake() {
			// Empty by default, so the file browser opens without a specific folder and no project
			// prefix is substituted until a caller sets one.
			this.DefaultFolder = "";
			this.fileBrowser = Core.Get<FileBrowser>();
			this.textureManager = Core.Get<TextureManager>();
			inputField.inputField.onValueChanged.AddListener(delegate (string value) {
				onValueChanged.InvokeIfNotNull(value);
			});
			inputField.inputField.onEndEdit.AddListener(delegate (string value) {
				// The indicator starts before listeners run, so the texture request is already in
				// progress when the handlers react to the new value.
				ShowLoadingIndicator(value);
				onEndEdit.InvokeIfNotNull(value);
			});
			searchButton.buttonObject.onClick.AddListener(() => {
				fileBrowser.OpenFile(LocalizationManager.GetTranslation("File/SelectImage"), LocalizationManager.GetTranslation("File/ImageFilter"), this.DefaultFolder, (response, path) => {
					if (response == FileBrowserResponseReason.Ok) {
						// Both paths are normalised to forward slashes before replacing. For
						// example, DefaultFolder "C:\Proj" and the pick "C:\Proj\img\a.png" become
						// "%PROJECT%/img/a.png". With no open save file, the absolute path is kept
						// unchanged.
						if (Core.Get<ProjectManager>().CurrentSaveFile != null && !string.IsNullOrEmpty(this.DefaultFolder)) {
							path = path.Replace('\\', '/').Replace(this.DefaultFolder.Replace('\\', '/'), "%PROJECT%");
						}
						inputField.inputField.text = path;
						onEndEdit.InvokeIfNotNull(path);
					}
				});
			});
		}

		public override void Select() {
			inputField.inputField.Select();
		}

		/// <summary>
		/// The indicator is hidden on success, in Catch and in Done's failure callback. The
		/// exception is logged only for a non-empty value, so clearing the field to an empty string
		/// does not produce an error in the log.
		/// </summary>
		private void ShowLoadingIndicator(string value) {
			loadingIndicator.Show();
			textureManager.GetTexture(value)
				.Catch(delegate (Exception e) {
					loadingIndicator.Hide();
				}).Done(delegate (Models.TextureEntry entry) {
					loadingIndicator.Hide();
				}, delegate (Exception exception) {
					if (!string.IsNullOrEmpty(value)) {
						Debug.LogException(exception);
					}
					loadingIndicator.Hide();
				});
		}
	}
}
