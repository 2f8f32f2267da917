using UnityEngine;

namespace CardCreator.Events {
    public abstract class BaseEventData : IEventData {
        public abstract uint EventType { get; }
        public abstract string Name { get; }
        public float TimeStamp { get; protected set; }

        public BaseEventData() {
            // Real time since startup ignores time scale and pauses.
            TimeStamp = UnityEngine.Time.realtimeSinceStartup;
        }

        public IEventData Copy() {
            BaseEventData result = CopySpecificData();
            // A copy keeps the original stamp, not its own creation time.
            result.TimeStamp = TimeStamp;
            return result;
        }
        
        protected abstract BaseEventData CopySpecificData();
    }
}
