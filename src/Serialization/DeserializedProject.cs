/*
 * Groups everything read back for one project into a single object: card formats, the card
 * collection, variables, inline graphics, code replacements, panel materials, project info and
 * workspace settings. The constructor stores each argument as given, and every property has a
 * private setter, so the values can be replaced only inside this class.
 */
using System.Collections.Generic;
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.Serialization
{
    public class DeserializedProject
    {
        public List<CardFormat> Formats { get; private set; }
        public CardCollection Collection { get; private set; }
        public List<VariableEntry> Variables { get; private set; }
        public List<InlineGraphic> InlineGraphics { get; private set; }
        public List<CodeReplacementEntry> CodeReplacements { get; private set; }
        public List<PanelMaterial> PanelMaterials { get; private set; }
        public ProjectInfo Info { get; private set; }
        public WorkspaceSettings WorkspaceSettings { get; private set; }

        /// <summary>
        /// No argument is checked, so a null passed here stays null on the matching property.
        /// </summary>
        public DeserializedProject(List<CardFormat> formats, CardCollection collection, List<VariableEntry> variables, List<InlineGraphic> inlineGraphics, List<CodeReplacementEntry> codeReplacements, List<PanelMaterial> panelMaterials, ProjectInfo info, WorkspaceSettings workspaceSettings)
        {
            Formats = formats;
            Collection = collection;
            Variables = variables;
            InlineGraphics = inlineGraphics;
            CodeReplacements = codeReplacements;
            PanelMaterials = panelMaterials;
            Info = info;
            WorkspaceSettings = workspaceSettings;
        }
    }
}
