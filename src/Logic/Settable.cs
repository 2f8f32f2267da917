namespace CardCreator.Logic {
	/// <summary>
	/// A flag marks whether Value was ever assigned. This lets a deliberate default(T) be told
	/// apart from "not set".
	/// </summary>
	public class Settable<T> {
		private T value;

		public bool IsSet { get; private set; }

		public T Value {
			get { return value; }
			set {
				this.value = value;
				IsSet = true;
			}
		}

		public Settable() {
			Clear();
		}
		public Settable(T value) {
			Value = value;
		}

		public Settable<T> Copy() {
			Settable<T> result = new Settable<T>();
			// An unset source copies as default(T). A value stored by Clear(T) is not carried
			// over.
			if(IsSet)
				result.Value = value;
			return result;
		}

		public void Clear() {
			value = default(T);
			IsSet = false;
		}
		public void Clear(T value) {
			this.value = value;
			IsSet = false;
		}
	}
}
