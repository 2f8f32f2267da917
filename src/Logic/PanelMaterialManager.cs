using System.IO;
using System.Collections.Generic;
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Serialization;

namespace CardCreator.Logic
{
    public class PanelMaterialManager : Manager
    {
        /// <summary>
        /// This constant is never put into either dictionary, so Get("Blank") finds a material only
        /// if one is loaded under that name.
        /// </summary>
        public static readonly PanelMaterialDefinition DefaultPanelMaterial = new PanelMaterialDefinition("Blank", 0, UnityEngine.Color.clear);
        private static readonly string DefaultPanelMaterialsPath = string.Format("{0}{1}Windows{1}Defaults{1}PanelMaterials{1}", UnityEngine.Application.streamingAssetsPath, Path.DirectorySeparatorChar);

        private EventSystem events;
        private Dictionary<string, PanelMaterial> materials;
        private Dictionary<string, PanelMaterial> customMaterials;
        private List<PanelMaterial> materialsCache;
        private List<PanelMaterial> customMaterialsCache;
        private bool dirty;

        public EventSystem Events
        {
            get { return events; }
        }

        public PanelMaterialManager()
        {
            // This is the CardCreator.Events event system for material add and clear
            // notifications, not Unity's UI EventSystem.
            events = new EventSystem(false);
            materials = new Dictionary<string, PanelMaterial>();
            customMaterials = new Dictionary<string, PanelMaterial>();
            materialsCache = new List<PanelMaterial>();
            customMaterialsCache = new List<PanelMaterial>();

            LoadDefaultMaterials();
            // Marked dirty so the first GetAll or GetAllCustomMaterials call builds both caches.
            dirty = true;
        }

        /// <summary>
        /// Load a list of custom panel materials and set them into the manager. This method requires either this
        /// manager is empty or it has incompatible materials with different names. The custom panel materials
        /// typically come from the manager serializer.
        /// </summary>
        /// <param name="panelMaterials"></param>
        public void Initialize(List<PanelMaterial> panelMaterials)
        {
            // Nothing is cleared first. A name already present among the custom materials is
            // replaced, and an add event fires for every entry.
            for (int i = 0; i < panelMaterials.Count; ++i)
            {
                Add(panelMaterials[i]);
            }
        }

        /// <summary>
        /// Get a panel material by name. If not found, returns null.
        /// </summary>
        /// <param name="name">The name of the panel material</param>
        /// <returns></returns>
        public PanelMaterial Get(string name)
        {
            PanelMaterial panelMaterial = null;
            // Defaults are checked first, so a custom material sharing a default's name is listed
            // by GetAll but never returned here.
            materials.TryGetValue(name, out panelMaterial);
            if(panelMaterial == null)
            {
                customMaterials.TryGetValue(name, out panelMaterial);
            }
            return panelMaterial;
        }

        /// <summary>
        /// Get an array of all default and custom panel materials available.
        /// </summary>
        /// <returns></returns>
        public List<PanelMaterial> GetAll()
        {
            // The same list instance is returned every time and refilled in place after a change.
            // Callers must not modify it.
            RefreshCache();
            return materialsCache;
        }

        /// <summary>
        /// Get an array of all custom panel materials available. This method does not include
        /// the default materials.
        /// </summary>
        /// <returns></returns>
        public List<PanelMaterial> GetAllCustomMaterials()
        {
            RefreshCache();
            return customMaterialsCache;
        }

        /// <summary>
        /// Add a new panel material to the manager
        /// </summary>
        /// <param name="panelMaterial"></param>
        public void Add(PanelMaterial panelMaterial)
        {
            // The indexer replaces an existing custom entry with the same name instead of
            // throwing, and the add event fires in both cases.
            customMaterials[panelMaterial.Name] = panelMaterial;
            dirty = true;
            events.TriggerEvent(new PanelMaterialAddEvent(panelMaterial));
        }

        /// <summary>
        /// Remove all custom panel materials from the manager. Default ones are preserved.
        /// </summary>
        public void Clear()
        {
            customMaterials.Clear();
            dirty = true;
            events.TriggerEvent(new PanelMaterialClearEvent());
        }

        /// <summary>
        /// Load and deserialize all default panel materials from their DPM files, found in the default panels path
        /// of the StreamingAssets folder.
        /// </summary>
        private void LoadDefaultMaterials()
        {
            List<PanelMaterial> defaultMaterials = PanelMaterialSerializerXML.Deserialize(new DirectoryInfo(DefaultPanelMaterialsPath));

            int materialsLength = defaultMaterials.Count;
            for(int i=0; i<materialsLength; ++i)
            {
                // Dictionary.Add throws on a repeated name, so two default files with the same
                // material name stop the constructor.
                materials.Add(defaultMaterials[i].Name, defaultMaterials[i]);
            }
        }

        private void RefreshCache()
        {
            if (dirty)
            {
                materialsCache.Clear();
                materialsCache.AddRange(materials.Values);
                // Defaults come first, then custom materials. Within each group the order is the
                // dictionary's enumeration order.
                materialsCache.AddRange(customMaterials.Values);

                customMaterialsCache.Clear();
                customMaterialsCache.AddRange(customMaterials.Values);

                dirty = false;
            }
        }
    }
}
