/*
 * Base for the content shown inside a format panel. It keeps the hosting controller's rotation and
 * padding in step with the FormatPanel model and forwards its subclass's loaded event as
 * OnContentLoaded. Subclasses supply the content itself through InitializeSpecificContent and
 * RefreshSpecificContent. Initialize must run before Refresh, since it stores the panel that both
 * read.
 */
using CardCreator.Models;
using CardCreator.UnityEvents;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CardCreator.UI
{
	[Serializable]
	public abstract class FormatPanelContentController : MonoBehaviour
	{
		[UnityEngine.HideInInspector]
		public FormatPanelContentControllerEvent OnContentLoaded = new FormatPanelContentControllerEvent();

		[SerializeField]
		private Image contentOutline;

		public abstract PanelType PanelType { get; }

		public abstract bool ContentIsLoaded { get; protected set; }
		/// <summary>
		/// Read from the base Awake, so a subclass must have this event ready before that runs.
		/// </summary>
		protected abstract UnityEvent OnSpecificContentLoaded { get; set; }

		protected FormatPanel formatPanel;
		private bool initializedAsAwake = false;

		protected virtual void Awake()
		{
			InitializeAsAwake();
		}

		public void Initialize(FormatPanelController controller, IPanel panel, IPanelContentFormat contentFormat)
		{
			InitializeAsAwake();
			formatPanel = panel as FormatPanel;
			InitializeRotation(controller);
			RefreshPadding(controller);
			InitializeSpecificContent(panel, contentFormat);
		}

		public void Refresh(FormatPanelController controller, IPanelContentFormat content)
		{
			RefreshRotation(controller);
			RefreshPadding(controller);
			RefreshSpecificContent(content);
		}

		public void SetOutlineColor(Color color)
		{
			// Color.clear hides the outline object; any other colour shows it.
			contentOutline.gameObject.SetActive(color != Color.clear);
			contentOutline.color = color;
		}

		private void InitializeAsAwake()
		{
			// Awake and Initialize both call this; the flag lets only the first call add the
			// forwarding listener, so OnContentLoaded fires once per load rather than twice.
			if (!initializedAsAwake)
			{
				contentOutline.gameObject.SetActive(false);

				OnSpecificContentLoaded.AddListener(() =>
				{
					if (OnContentLoaded != null)
					{
						OnContentLoaded.Invoke(this);
					}
				});

				initializedAsAwake = true;
			}
		}

		private void RefreshPadding(FormatPanelController controller)
		{
			controller.SetPadding(formatPanel.Padding);
		}

		private void InitializeRotation(FormatPanelController controller)
		{
			controller.SetRotation(formatPanel.Rotation);
		}

		private void RefreshRotation(FormatPanelController controller)
		{
			// Initialize snaps to the stored rotation, whereas Refresh animates only when the
			// rotation differs.
			if (controller.CurrentRotation != formatPanel.Rotation)
			{
				controller.RotateSmoothlyTo(formatPanel.Rotation);
			}
		}

		protected abstract void InitializeSpecificContent(IPanel panel, IPanelContentFormat contentFormat);
		protected abstract void RefreshSpecificContent(IPanelContentFormat content);
	}
}
