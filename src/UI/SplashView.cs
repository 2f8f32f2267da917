/*
 * Drives the start-up splash screen: it restores the saved interface language, tracks the
 * fullscreen state and shows a credits popup. It also starts new, opened, sample, recent and
 * backup projects. Each file-browser path shows a loading dialog and loads the chosen file only
 * after that dialog's hide animation ends. Loading a project, after an upgrade confirmation when
 * one is needed, slides the splash away and shows the collection screen; ShowSplashScreen slides
 * it back, asking first when changes are unsaved. The splashVisible flag gates per-frame input and
 * fullscreen polling.
 */
using Atto;
using CardCreator.Helpers;
using CardCreator.Logic;
using CardCreator.Services;
using MaterialUI;
using DG.Tweening;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace CardCreator.UI
{
	[RequireComponent(typeof(GraphicRaycaster))]
	public class SplashView : MonoBehaviour
	{
		// Keys
		public const string LOAD_PROJECT_INITIAL_DIRECTORY_ID = "splashScreenLoadDeckInitialDirectoryId";
		/// <summary>
		/// Database key under which the chosen language code is stored.
		/// </summary>
		private static readonly string UserPreferredLanguage = "UserPreferredLanguage";

		// References
		[Header("References")]

		[SerializeField]
		protected RectTransform content;

		[SerializeField]
		protected Text versionLabel;

		[SerializeField]
		protected RectTransformSnapper popup;

		[SerializeField]
		protected Text heart;

		[SerializeField]
		protected SplashAnimator splashAnimator;

		[SerializeField]
		protected MaterialButton fullscreenButton;

		[SerializeField]
		protected Dropdown languageDropdown;

		// Data
		[Header("Data")]

		[SerializeField]
		protected VectorImageData confirmationDialogIcon;

		[SerializeField]
		protected VectorImageData fullScreenIcon;

		[SerializeField]
		private VectorImageData exitFullScreenIcon;

		// Internal
		private InterfaceManager interfaceManager;
		private ProjectManager projectManager;
		private ScreenManager screenManager;
		private VersionManager versionManager;
		private FullscreenManager fullscreenManager;
		private FileBrowser fileBrowser;
		private DataBase dataBase;
		private GraphicRaycaster raycaster;

		private ImageData dialogIcon;

		private MaterialDialog dialog;
		private Sequence popupSequence;
		private CanvasGroup popupCanvasGroup;
		private Canvas rootCanvas;

		/// <summary>
		/// Set false only after the exit slide finishes, and true as soon as the return slide
		/// starts.
		/// </summary>
		private bool splashVisible;
		private bool lastFrameWasFullscreen;



		// Methods
		//-----------------------------------------------------------------

		private void Awake()
		{
			interfaceManager = Core.Get<InterfaceManager>();
			projectManager = Core.Get<ProjectManager>();
			versionManager = Core.Get<VersionManager>();
			fullscreenManager = Core.Get<FullscreenManager>();
			fileBrowser = Core.Get<FileBrowser>();
			dataBase = Core.Get<DataBase>();
			raycaster = GetComponent<GraphicRaycaster>();

			dialogIcon = new ImageData(confirmationDialogIcon);

			Core.Get<NavigationManager>();
			popupCanvasGroup = popup.GetComponent<CanvasGroup>();
		}

		private string GetLanguageCode(string languageName)
		{
			// Maps a dropdown label to a language code; English and any label not listed both give
			// "en", so "Svenska" gives "sv" and an unknown label gives "en".
			string result = "en";

			switch (languageName)
			{
				case "English":
					result = "en";
					break;
				case "Français":
					result = "fr";
					break;
				case "Deutsch":
					result = "de";
					break;
				case "Español":
					result = "es";
					break;
				case "Português":
					result = "pt";
					break;
				case "Italiano":
					result = "it";
					break;
				case "Svenska":
					result = "sv";
					break;
				case "Русский язык":
					result = "ru";
					break;
				case "中文":
					result = "zh";
					break;
				case "日本語":
					result = "ja";
					break;
				case "한국어":
					result = "ko";
					break;
				case "Nederlands":
					result = "nl";
					break;
				default:
					break;
			}

			return result;
		}

		private void Start()
		{
			dataBase.Load(UserPreferredLanguage, string.Empty).Done((language) =>
			{
				int languageIndex = -1;

				// A stored code the localization manager does not know is replaced by the language
				// already active.
				if (!LocalizationManager.GetAllLanguagesCode(true).Contains(language))
				{
					language = LocalizationManager.CurrentLanguageCode;
				}

				// Picks the first option whose label maps to that code; when none matches, the
				// dropdown keeps its current value.
				for (int i = 0; i < languageDropdown.options.Count; i++)
				{
					if (GetLanguageCode(languageDropdown.options[i].text) == language)
					{
						languageIndex = i;
						break;
					}
				}

				if (languageIndex >= 0)
				{
					languageDropdown.value = languageIndex;
				}
			});
			versionLabel.text = "v" + Application.version;

			content.gameObject.SetActive(true);
			// Snaps the credits popup hidden with alpha 0 and no tween, so its first TweenInPopup
			// runs the full 0.5 seconds.
			HideCreditsPopup(false);
			splashVisible = true;
			screenManager = Core.Get<ScreenManager>();

			ScreenSettings splashSettings = new ScreenSettings(ScreenType.Custom, null, null, null, null, null);
			screenManager.AddCustomScreenToHistory(splashSettings);

			RefreshFullscreenIcon();
			lastFrameWasFullscreen = fullscreenManager.IsFullScreen;

			// This prevents a few firsts invocations from taking a lot of time later, probably due to JIT compilation
			DOTween.Init();

			OpenCommandLineArgProject();
		}

		private void OpenCommandLineArgProject()
		{
			string[] clArgs = System.Environment.GetCommandLineArgs();
			// Only the last command-line argument is checked; a .cc ending marks it as a project.
			// CompleteAll(true) finishes every running tween, callbacks included, before loading.
			string last = clArgs[clArgs.Length - 1];
			if (last.EndsWith(".cc"))
			{
				DOTween.CompleteAll(true);
				LoadProject(last.Replace('"', '\\'));
			}
		}

		private void Update()
		{
			if (splashVisible)
			{
				// Any key skips the intro, and the fullscreen state is polled each frame so the
				// icon follows changes not made through ToggleFullScreen.
				if (Input.anyKeyDown)
				{
					SkipIntroAnimation();
				}

				if (fullscreenManager.IsFullScreen != lastFrameWasFullscreen)
				{
					RefreshFullscreenIcon();
					lastFrameWasFullscreen = fullscreenManager.IsFullScreen;
				}
			}
		}

		// Menu

		public void QuitApplication()
		{
			Application.Quit();
		}

		public void ToggleFullScreen()
		{
			fullscreenManager.ToggleFullscreen();
			RefreshFullscreenIcon();
		}

		public void ChangeLanguage(int option)
		{
			string languageCode = LocalizationManager.CurrentLanguageCode;
			// An out-of-range option keeps the current code; the code is saved before it is
			// applied, so the next Start restores it.
			if (languageDropdown.options.Count > option)
			{
				languageCode = GetLanguageCode(languageDropdown.options[option].text);
			}
			dataBase.Save(UserPreferredLanguage, languageCode);
			LocalizationManager.CurrentLanguageCode = languageCode;
		}

		public void NewDeck()
		{
			projectManager.NewProject(ScriptLocalization.Common.Unnamed);
			EnterMainScreen();
		}

		public void LoadProject()
		{
			// An open loading dialog means a browser is already showing, so a second request is
			// ignored.
			if (dialog != null)
			{
				return;
			}

			FileBrowserResponseReason fileBrowserResultReason = FileBrowserResponseReason.Cancel;
			string fileBrowserResultPath = "";
			dialog = interfaceManager.ShowCircularLoadingDialog("");

			// The result is applied only once the dialog has finished hiding, which also clears
			// dialog so another load can start; a cancelled browser leaves the reason at Cancel
			// and nothing loads.
			dialog.callbackHideAnimationOver = () =>
			{
				dialog = null;

				if (fileBrowserResultReason == FileBrowserResponseReason.Ok)
				{
					LoadProject(fileBrowserResultPath);
				}
			};

			// The browser opens in the last stored directory; if loading that setting fails, the
			// Catch branch opens it with no starting directory.
			dataBase.Load(LOAD_PROJECT_INITIAL_DIRECTORY_ID, (string)null)
			.Catch((e) =>
			{
				fileBrowser.OpenFile(ScriptLocalization.File.OpenProject, ScriptLocalization.File.ProjectFilter, (reason, path) =>
				{
					dialog.Hide();
					fileBrowserResultReason = reason;
					fileBrowserResultPath = path;
				});
			})
			.Done((directoryPath) =>
			{
				fileBrowser.OpenFile(ScriptLocalization.File.OpenProject, ScriptLocalization.File.ProjectFilter, directoryPath, (reason, path) =>
				{
					dialog.Hide();
					fileBrowserResultReason = reason;
					fileBrowserResultPath = path;
				});
			});
		}

		public void LoadSampleProject()
		{
			// Directory.GetParent on a path ending in a separator returns that folder itself, and
			// FullName resolves the three .. steps, giving the absolute SampleProjects folder
			// three levels above StreamingAssets.
			string path = (Application.streamingAssetsPath + "/../../../SampleProjects/");
			path = Directory.GetParent(path).FullName;
			if (dialog != null)
			{
				return;
			}

			FileBrowserResponseReason fileBrowserResultReason = FileBrowserResponseReason.Cancel;
			string fileBrowserResultPath = "";
			dialog = interfaceManager.ShowCircularLoadingDialog("");

			dialog.callbackHideAnimationOver = () =>
			{
				dialog = null;

				if (fileBrowserResultReason == FileBrowserResponseReason.Ok)
				{
					// Samples and backups load with savePath false, so SaveLoadPath is skipped for
					// them.
					LoadProject(fileBrowserResultPath, false);
				}
			};

			fileBrowser.OpenFile(ScriptLocalization.File.OpenProject, ScriptLocalization.File.ProjectFilter, path, (reason, outPath) =>
			{
				dialog.Hide();
				fileBrowserResultReason = reason;
				fileBrowserResultPath = outPath;
			});
		}

		public void LoadRecentProject()
		{
			interfaceManager.OpenRecentProjectsDialog((path) =>
			{
				LoadProject(path);
			});
		}

		public void OpenHelpUrl()
		{
			Application.OpenURL("https://discordapp.com/invite/valmemex");
		}

		public void SkipIntroAnimation()
		{
			splashAnimator.SkipAnimation();
		}

		public void ShowCreditsPopup(bool animate = true)
		{
			popup.gameObject.SetActive(true);

			// Killing the running colour tween stops an earlier show or hide from fighting the new
			// one.
			DOTween.Kill(heart);
			heart.DOColor(new Color32(218, 112, 136, 255), 0.3f);

			if (animate)
			{
				TweenInPopup();
			}
		}

		public void HideCreditsPopup(bool animate = true)
		{
			DOTween.Kill(heart);
			heart.DOColor(new Color32(89, 191, 215, 255), 0.3f);

			if (animate)
			{
				TweenOutPopup();
			}
			else
			{
				popup.gameObject.SetActive(false);
				popupCanvasGroup.alpha = 0;
			}
		}

		public void ShowSplashScreen()
		{
			// Unsaved changes need confirmation: Exit slides back and discards them, Cancel leaves
			// everything as is.
			if (CheckForUnsavedChanges())
			{
				interfaceManager.OpenModalMessageBoxWindow(
					ScriptLocalization.Splash.UnsavedChangesTitle,
					ScriptLocalization.Splash.UnsavedChangesBody,
					dialogIcon,
					ScriptLocalization.Common.Exit, () =>
					{
						ReturnFromMainScreen();
						projectManager.DiscardChanges();
					},
					ScriptLocalization.Common.Cancel,
					() =>
					{
						// Do nothing!
					});
			}
			else
			{
				ReturnFromMainScreen();
			}
		}

		// Recovery Mode

		public void RestoreProject()
		{
			string directory = projectManager.GetBackupsRoot();
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			if (dialog != null)
			{
				return;
			}

			FileBrowserResponseReason fileBrowserResultReason = FileBrowserResponseReason.Cancel;
			string fileBrowserResultPath = "";
			dialog = interfaceManager.ShowCircularLoadingDialog("");

			dialog.callbackHideAnimationOver = () =>
			{
				dialog = null;

				if (fileBrowserResultReason == FileBrowserResponseReason.Ok)
				{
					LoadProject(fileBrowserResultPath, false);
				}
			};

			fileBrowser.OpenFile(ScriptLocalization.File.OpenProject, ScriptLocalization.File.ProjectFilter, directory, (reason, path) =>
			{
				dialog.Hide();
				fileBrowserResultReason = reason;
				fileBrowserResultPath = path;
			});
		}

		// Private Methods
		//-----------------------------------------------------------------

		private void LoadProject(string path, bool savePath = true)
		{
			Action act = () =>
			{
				// UpgradeProject may change path through ref, and the project loads only when it
				// returns true; this runs only after the upgrade dialog is confirmed.
				if (versionManager.UpgradeProject(ref path))
				{
					try
					{
						projectManager.LoadProject(path);
						EnterMainScreen();

						if (savePath)
						{
							SaveLoadPath(path);
						}
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						interfaceManager.ShowToast(ScriptLocalization.Project.ErrorLoading);
					}
				}
			};

			if (versionManager.ProjectUpgradeRequired(path))
			{
				interfaceManager.OpenModalMessageBoxWindow(
					ScriptLocalization.Splash.UpgradeProjectTitle,
					ScriptLocalization.Splash.UpgradeProjectBody,
					null,
					ScriptLocalization.Common.LoadProject, act,
					ScriptLocalization.Common.Cancel,
					() =>
					{
						// Do nothing!
					});
			}
			else
			{
				try
				{
					projectManager.LoadProject(path);
					// Stores the full file path under the starting-directory key; with savePath
					// true, SaveLoadPath then replaces it with the containing folder.
					dataBase.Save(LOAD_PROJECT_INITIAL_DIRECTORY_ID, path);
					EnterMainScreen();

					if (savePath)
					{
						SaveLoadPath(path);
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					interfaceManager.ShowToast(ScriptLocalization.Project.ErrorLoading);
				}
			}
		}

		private void SaveLoadPath(string path)
		{
			// Keeps only the folder: a file at Decks/a.cc stores the full path of Decks.
			var info = new FileInfo(path);
			dataBase.Save(LOAD_PROJECT_INITIAL_DIRECTORY_ID, info.Directory.FullName);
		}

		private void RefreshFullscreenIcon()
		{
			if (fullscreenManager.IsFullScreen)
			{
				fullscreenButton.iconVectorImageData = exitFullScreenIcon;
			}
			else
			{
				fullscreenButton.iconVectorImageData = fullScreenIcon;
			}
		}

		private void TweenInPopup()
		{
			// The popup starts 10 units up and slides back while fading in; the time is half the
			// remaining alpha, so from alpha 0 it takes 0.5 seconds and from 0.6 it takes 0.2.
			Vector2 offsetOffset = Vector2.up * 10;
			float factor = (1 - popupCanvasGroup.alpha) * 0.5f;

			// Killing the previous sequence runs its OnKill, which restores the resting offset
			// before it is read on the next line.
			KillSequenceIfNotNull(popupSequence);
			Vector2 originalPopupOffset = popup.Offset;

			popup.Offset += offsetOffset;

			popupSequence = DOTween.Sequence()
				.Append(DOTween.To(() => popup.Offset,
					x => popup.Offset = x,
					originalPopupOffset,
					factor)
					.SetEase(Ease.OutCubic))
				.Join(popupCanvasGroup.DOFade(1, factor))
				.OnKill(() => { popup.Offset = originalPopupOffset; })
				.OnComplete(() => { popupSequence = null; });
		}

		private void TweenOutPopup()
		{
			Vector2 offsetOffset = Vector2.up * 10;
			// Slides 10 units up while fading out over half the current alpha, 0.5 seconds from
			// full opacity; the popup is deactivated only on completion.
			float factor = popupCanvasGroup.alpha * 0.5f;

			KillSequenceIfNotNull(popupSequence);
			Vector2 originalPopupOffset = popup.Offset;

			popupSequence = DOTween.Sequence()
				.Append(DOTween.To(() => popup.Offset,
					x => popup.Offset = x,
					popup.Offset + offsetOffset,
					factor)
					.SetEase(Ease.OutCubic))
				.Join(popupCanvasGroup.DOFade(0, factor))
				.OnKill(() => { popup.Offset = originalPopupOffset; })
				.OnComplete(() =>
				{
					popupSequence = null;
					popup.gameObject.SetActive(false);
				});
		}

		private void EnterMainScreen()
		{
			rootCanvas = GetRootCanvas();

			if (rootCanvas != null)
			{
				// Turning off this raycaster stops the splash from taking clicks during and after
				// the slide.
				raycaster.enabled = false;

				// Note: we do not disable the other input modules because we might want to open a download link using the splash screen pane afterwards

				content.DOLocalMove(Vector2.up * content.rect.height * 2, 0.7f)
					.SetEase(Ease.InOutQuart)
					.OnComplete(() =>
					{
						// splashVisible stays true through the 0.7-second slide, which moves the
						// content up by twice its height, so Update keeps its checks until then.
						splashVisible = false;
						content.gameObject.SetActive(false);
					});

				// The collection screen is shown at once, while the splash is still sliding out.
				screenManager.ShowScreen(ScreenType.Collection);
			}
		}

		public void ReturnFromMainScreen()
		{
			if (!splashVisible)
			{
				// rootCanvas is set only by EnterMainScreen, so returning does nothing unless the
				// main screen was entered that way.
				if (rootCanvas != null)
				{
					splashVisible = true;
					content.gameObject.SetActive(true);

					// Note: we do not enable the other input modules because we might want to open a download link using the splash screen pane afterwards

					content.DOLocalMove(Vector2.zero, 0.7f)
						.SetEase(Ease.InOutQuart)
						.OnComplete(() =>
						{
							// Clicks reach the splash again only after the slide back has
							// finished.
							raycaster.enabled = true;
						});
				}
			}
		}

		private bool CheckForUnsavedChanges()
		{
			return projectManager.SavePending;
		}

		private Canvas GetRootCanvas()
		{
			if (rootCanvas == null)
			{
				rootCanvas = content.GetFarthestComponentTowardsRoot<Canvas>();
			}

			return rootCanvas;
		}

		private void KillSequenceIfNotNull(Sequence sequence)
		{
			if (sequence != null)
			{
				sequence.Kill();
			}
		}

		private bool IsValidFilename(string testName)
		{
			bool isValid = true;
			// Builds a character class from the characters Path.GetInvalidPathChars reports; a
			// name containing any of them counts as invalid.
			Regex containsABadCharacter = new Regex("[" + Regex.Escape(new string(Path.GetInvalidPathChars())) + "]");

			if (containsABadCharacter.IsMatch(testName))
			{
				isValid = false;
			}

			return isValid;
		}
	}

}
