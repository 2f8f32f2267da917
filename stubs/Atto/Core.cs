// Stand-in for the Atto library (Atto.Core): a lazy service locator keyed by type.
using System;
using System.Collections.Generic;
using Atto.Services;

namespace Atto
{
    /// <summary>
    /// Service locator. <see cref="Provide{T}"/> registers a factory for a type; <see cref="Get{T}"/>
    /// runs it on first use and hands out the same instance afterwards.
    /// </summary>
    public static class Core
    {
        /// <summary>Shape of the replacement events: the replaced type and its id.</summary>
        public delegate void ReplacedHandler(Type type, string id);

        /// <summary>The registry behind <see cref="Core"/>, with its replacement events.</summary>
        public sealed class ServiceContainer
        {
            private sealed class Entry
            {
                public Func<object> Factory;
                public object Instance;
                public bool Made;
            }

            private readonly Dictionary<Type, Entry> entries = new Dictionary<Type, Entry>();

            /// <summary>Raised when a type whose instance had already been made is provided again.</summary>
            public event ReplacedHandler OnClassReplaced;

            /// <summary>Raised when a type whose instance had not been made yet is provided again.</summary>
            public event ReplacedHandler OnFactoryReplaced;

            internal void Provide(Type type, Func<object> factory, string id)
            {
                Entry old;
                bool replaced = entries.TryGetValue(type, out old);
                entries[type] = new Entry { Factory = factory };

                if (replaced)
                {
                    ReplacedHandler handler = old.Made ? OnClassReplaced : OnFactoryReplaced;
                    if (handler != null)
                    {
                        handler(type, id);
                    }
                }
            }

            internal bool IsProvided(Type type)
            {
                return entries.ContainsKey(type);
            }

            internal object Get(Type type)
            {
                Entry entry;
                if (!entries.TryGetValue(type, out entry))
                {
                    throw new InvalidOperationException("Atto.Core: nothing has been provided for type '"
                        + type.FullName + "'. Call Core.Provide<" + type.Name + ">(factory) first.");
                }

                // A factory that gave null, or an engine object that has since been destroyed,
                // is asked again (a scene object may be found later).
                if (!entry.Made || IsMissing(entry.Instance))
                {
                    entry.Instance = entry.Factory();
                    entry.Made = true;
                }

                return entry.Instance;
            }

            private static bool IsMissing(object instance)
            {
                if (instance == null)
                {
                    return true;
                }

                // UnityEngine.Object compares equal to null once destroyed.
                UnityEngine.Object engineObject = instance as UnityEngine.Object;
                return !ReferenceEquals(engineObject, null) && engineObject == null;
            }
        }

        private static readonly ServiceContainer container = new ServiceContainer();
        private static Logger fallbackLog;

        /// <summary>The registry, for its replacement events.</summary>
        public static ServiceContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// The logger provided as <see cref="Logger"/>, or a <see cref="ConsoleLogger"/> when none has been.
        /// </summary>
        public static Logger Log
        {
            get
            {
                if (container.IsProvided(typeof(Logger)))
                {
                    Logger provided = Get<Logger>();
                    if (provided != null)
                    {
                        return provided;
                    }
                }

                if (fallbackLog == null)
                {
                    fallbackLog = new ConsoleLogger();
                }
                return fallbackLog;
            }
        }

        /// <summary>
        /// Registers a lazy single instance of <typeparamref name="T"/>. Providing a type again replaces it.
        /// </summary>
        public static void Provide<T>(Func<T> factory)
        {
            container.Provide(typeof(T), () => factory(), null);
        }

        /// <summary>
        /// The instance of <typeparamref name="T"/>, made by its factory on first use.
        /// </summary>
        public static T Get<T>()
        {
            return (T)container.Get(typeof(T));
        }
    }
}
