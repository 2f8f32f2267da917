/*
 * Asset holding an array of InspectorField objects, with two lookups: by FieldType value or by
 * exact runtime class.
 */
using UnityEngine;
using System;
using CardCreator.UI;

namespace CardCreator.Definitions
{
    [CreateAssetMenu(menuName = "CardCreator/Definitions/InspectorFieldsData", order = 1000)]
    public class InspectorFieldsData : ScriptableObject
    {
        [SerializeField]
        private InspectorField[] fields;

        /// <summary>
        /// Array.Find returns the first match, or null when none matches.
        /// </summary>
        public InspectorField GetField(InspectorFieldType type)
        {
            return Array.Find(fields, x => x.FieldType == type);
        }

        public T GetField<T>() where T : InspectorField
        {
            // Compares exact types, so a subclass of T does not match.
            return Array.Find(fields, x => x.GetType() == typeof(T)) as T;
        }
    }
}
