/*
 * Describes a saved project: a Guid fixed at construction plus a settable name, compatibility
 * version and creation details. The current app version is read live from Unity's
 * Application.version each time it is accessed.
 */
using UnityEngine;

namespace CardCreator.Serialization
{
    public class ProjectInfo
    {
        public System.Guid Id { get; private set; }
        public int CompatibilityVersion { get; set; }
        public string Name { get; set; }
        public string CreationVersion { get; set; }
        public System.DateTime CreationDate { get; set; }
        public string CurrentAppVersion { get { return Application.version; } }

        public ProjectInfo(System.Guid id)
        {
            Id = id;
        }
    }
}
