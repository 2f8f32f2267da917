using CardCreator.Events;
using CardCreator.Services;
using CardCreator.UI;
using UnityEngine;

namespace CardCreator.Logic
{
	/// <summary>
	/// Handles settings and the <see cref="EventSystem"/> to send events to.
	/// </summary>
	public class SettingsManager
	{
		/// <summary>
		/// References to the <see cref="DataBase"/> service.
		/// </summary>
		private DataBase dataBase;

		/// <summary>
		/// References to the <see cref="EventSystem"/> of this class.
		/// </summary>
		private EventSystem events;
		public EventSystem Events
		{
			get
			{
				return this.events;
			}
		}

		/// <summary>
		/// Settings variables
		/// </summary>
		private static readonly string PreferredMagnitudeId = "settings.magnitude";

		private Magnitude preferredMagnitude = Magnitude.inch;
		public Magnitude PreferredMagnitude
		{
			get
			{
				return this.preferredMagnitude;
			}
			set
			{
				// The old value is kept so the change event can report both the previous and the
				// new unit.
				Magnitude oldValue = this.preferredMagnitude;

				//Stores new value
				this.StoreValue<Magnitude>(PreferredMagnitudeId, value);

				this.preferredMagnitude = value;

				//Triggers event
				this.events.TriggerEvent(new SettingsChangeMagnitudeEvent(oldValue, this.preferredMagnitude));
			}
		}

		public SettingsManager()
		{
			this.dataBase = Atto.Core.Get<DataBase>();
			this.events = new EventSystem();
			this.LoadInitialData();
		}

		private void StoreValue<T>(string id, T value)
		{
			this.dataBase.Save<T>(id, value);
		}

		private void LoadInitialData()
		{
			// Inch is used when no unit has been stored; until this load completes, the field
			// keeps its inch default.
			this.dataBase.Load<Magnitude>(PreferredMagnitudeId, Magnitude.inch).Done(value =>
			{
				this.preferredMagnitude = value;
			});
		}
	}
}
