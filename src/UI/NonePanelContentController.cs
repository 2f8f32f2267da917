/*
 * Content controller for panels with no content type. There is nothing to load, so it counts as
 * loaded from initialization, and each refresh only raises the loaded event, which the base class
 * forwards to OnContentLoaded.
 */
using CardCreator.Models;
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
	public class NonePanelContentController : PanelContentController
    {
		private UnityEvent onSpecificContentLoaded = new UnityEvent();

		public override PanelType PanelType => PanelType.None;
		public override bool ContentIsLoaded { get; protected set; }
		protected override UnityEvent OnSpecificContentLoaded { get => onSpecificContentLoaded; set => onSpecificContentLoaded = value; }

		#region Concrete panel initialization

		protected override void InitializeAsAwake()
		{
			// This replaces the event instance after the base class has hooked its forwarder,
			// which reads the field when it fires and so reaches the new instance.
			OnContentLoaded = new UnityEvents.PanelContentControllerEvent();
		}

		protected override void InitializeSpecificFields(IPanel panel, IPanelContent content, IPanelContentFormat contentFormat)
		{
			ContentIsLoaded = true;
		}

		protected override void RefreshSpecificFields(IPanelContent content, IPanelContentFormat contentFormat)
		{
			OnSpecificContentLoaded.InvokeIfNotNull();
		}
		#endregion
	}
}
