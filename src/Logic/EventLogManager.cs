/*
 * Gathers messages from Unity's log into a list and folds repeats of the same message and type
 * into one entry with a count. The constructor subscribes to the log, so messages are caught from
 * then on, and Clear empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.Logic
{
    public class EventData : IEquatable<EventData>
    {
        public string Message { get; private set; }
        public EventType Type { get; private set; }
        public int Amount { get; set; }

        public EventData(string message, EventType type = EventType.Error)
        {
            Message = message;
            Type = type;
            // A new entry counts one occurrence.
            Amount = 1;
        }

        public bool Equals(EventData other)
        {
            // Amount is left out, so entries match on message and type whatever their counts.
            return other != null && Message == other.Message && Type == other.Type;
        }
    }

    public class EventLogManager
    {
        public List<EventData> Events { get; private set; }

        public EventLogManager()
        {
            Events = new List<EventData>();
            Application.logMessageReceived += HandleLog;
        }

        public void AddEvent(string message, EventType type)
        {
            var newEvent = new EventData(message, type);
            // A linear scan for an equal entry: logging the same warning three times leaves one
            // entry with Amount 3.
            var e = Events.Find(x => x.Equals(newEvent));
            if (e != null)
            {
                e.Amount++;
            }
            else
            {
                Events.Add(newEvent);
            }
        }

        public void Clear()
        {
            Events.Clear();
        }

        /// <summary>
        /// The stack trace is not kept; errors, exceptions and asserts all end up as Error.
        /// </summary>
        private void HandleLog(string message, string stackTrace, LogType type)
        {
            EventType eventType;
            switch (type)
            {
                case LogType.Log:
                    eventType = EventType.Log;
                    break;
                case LogType.Warning:
                    eventType = EventType.Warning;
                    break;
                default:// LogType.Error, LogType.Exception, LogType.Assert
                    eventType = EventType.Error;
                    break;
            }
            AddEvent(message, eventType);
        }
    }
}
