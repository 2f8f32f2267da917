/*
 * Resolves short codes to card text, with two kinds of codes kept apart. Built-in codes are
 * created lazily on first use and compute their text from a CardInfo through delegates. Custom
 * codes map to fixed strings the user can add, remove, rename, update or clear. Each custom edit
 * sets a dirty flag, so the list from GetAllCustomReplacers is rebuilt on its next call, and
 * raises a matching event through Events. Initialize clears the custom codes and then re-adds the
 * given ones, so listeners get one clear event followed by one add event per entry.
 */
using CardCreator.Models;
using CardCreator.Events;
using System.Collections.Generic;

namespace CardCreator.Logic
{
    public class CodeReplacementManager : Manager
    {
        private EventSystem events = new EventSystem(false);
        public EventSystem Events { get { return events; } }

        /// <summary>
        /// Both are only set in PopulateReplacers and are captured by the built-in lambdas, which
        /// read the current project and collection each time they run.
        /// </summary>
        CollectionManager collectionManager;
        ProjectManager projectManager;

        /// <summary>
        /// Built-in codes stay empty until the first GetString or GetAllReplacers call fills them;
        /// the cache is a list snapshot of the values taken once they are all defined.
        /// </summary>
        Dictionary<string, CodeReplacementEntry> replacers = new Dictionary<string, CodeReplacementEntry>();
        List<CodeReplacementEntry> replacersCache = new List<CodeReplacementEntry>();

        /// <summary>
        /// Custom codes are kept apart from built-in ones, so the same code can exist in both
        /// dictionaries and is looked up by different methods.
        /// </summary>
        Dictionary<string, CodeReplacementEntry> customReplacers = new Dictionary<string, CodeReplacementEntry>();
        List<CodeReplacementEntry> customReplacersCache = new List<CodeReplacementEntry>();
        /// <summary>
        /// Starts false, which matches the empty cache and empty dictionary; every custom edit sets
        /// it so the next listing rebuilds the cache.
        /// </summary>
        bool dirty;

        public void Initialize(List<CodeReplacementEntry> customReplacements)
        {
            Clear();
            // Goes through Add rather than filling the dictionary directly, so each entry raises
            // an add event; if the list repeats a code, the later value overwrites the earlier
            // one.
            for (int i = 0; i < customReplacements.Count; i++)
                Add(customReplacements[i].Code, customReplacements[i].GetCustomReplacement());
        }

        /// <summary>
        /// Get the value of the replacer - default.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="card"></param>
        /// <returns></returns>
        public string GetString(string code, CardInfo card)
        {
            string res = null;

            // The field is never null here, so this check in effect means the built-in codes have
            // not been defined yet.
            if (replacers == null || replacers.Count == 0)
                PopulateReplacers();

            CodeReplacementEntry replacement;
            // An unknown code leaves the result null; a null code makes the dictionary lookup
            // throw.
            if (replacers.TryGetValue(code, out replacement))
                res = replacement.GetReplacement(card);

            return res;
        }

        /// <summary>
        /// Get the replacement value of a custom replacer.
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string GetCustomString(string code)
        {
            string res = null;
            
            CodeReplacementEntry entry;
            if (customReplacers.TryGetValue(code, out entry))
                res = entry.GetCustomReplacement();
            return res;
        }

        /// <summary>
        /// Get all replacers as a list.
        /// </summary>
        /// <returns></returns>
        public List<CodeReplacementEntry> GetAllReplacers()
        {
            // Returns the cached list instance itself, so a caller that changes it changes the
            // cache.
            if (replacersCache == null || replacersCache.Count == 0)
                PopulateReplacers();

            return replacersCache;
        }


        /// <summary>
        /// Get all custom replacers as a list.
        /// </summary>
        /// <returns></returns>
        public List<CodeReplacementEntry> GetAllCustomReplacers()
        {
            // Update cache list if dirty.
            if (dirty)
            {
                // Entries are listed in the dictionary's enumeration order, not sorted.
                customReplacersCache = new List<CodeReplacementEntry>(customReplacers.Values);
                dirty = false;
            }

            return customReplacersCache;
        }

        /// <summary>
        /// Adds a custom replacement.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="value"></param>
        public void Add(string code, string value)
        {
            // The indexer overwrites an existing code without error, and the event is still an add
            // event.
            customReplacers[code] = new CodeReplacementEntry(code, value);
            dirty = true;

            events.TriggerEvent(new CodeReplacementAddEvent(customReplacers[code]));
        }

        /// <summary>
        /// Removes a custom replacement.
        /// </summary>
        /// <param name="code"></param>
        public void Remove(string code)
        {
            CodeReplacementEntry entry;
            // Removing a code that is not present does nothing: no dirty flag and no event.
            if (customReplacers.TryGetValue(code, out entry))
            {
                customReplacers.Remove(code);
                dirty = true;

                events.TriggerEvent(new CodeReplacementRemoveEvent(entry));
            }
        }

        /// <summary>
        /// Renames a custom replacement code.
        /// </summary>
        /// <param name="code"></param>
        public void Rename(string lastCode, string newCode)
        {
            CodeReplacementEntry entry;
            // Renaming fails silently if lastCode is missing or newCode belongs to another entry;
            // renaming to the same code passes and rebuilds the entry.
            if (customReplacers.TryGetValue(lastCode, out entry) && (newCode == lastCode || !customReplacers.ContainsKey(newCode)))
            {
                string customReplacement = entry.GetCustomReplacement();

                // Remove former and create new CRE. Mark as dirty.
                customReplacers.Remove(lastCode);
                // newCode was checked above to be free (or equal to lastCode), so Add does not
                // collide with another entry.
                customReplacers.Add(newCode, new CodeReplacementEntry(newCode, customReplacement));
                dirty = true;

                events.TriggerEvent(new CodeReplacementRenameEvent(customReplacers[newCode], lastCode, newCode));
            }
        }

        public void UpdateReplacement(string code, string newReplacement)
        {
            CodeReplacementEntry entry;
            if (customReplacers.TryGetValue(code, out entry))
            {
                // The old string is read before the entry is replaced so the update event can
                // carry both old and new values.
                string customReplacement = entry.GetCustomReplacement();

                // Remove former and create new. Mark as dirty.
                customReplacers[code] = new CodeReplacementEntry(code, newReplacement);
                dirty = true;

                events.TriggerEvent(new CodeReplacementUpdateEvent(customReplacers[code], customReplacement, newReplacement));
            }
        }

        /// <summary>
        /// Clears all custom code replacements.
        /// </summary>
        public void Clear()
        {
            // Only custom codes are cleared; built-in ones are kept, and the clear event fires
            // even when nothing was stored.
            customReplacers.Clear();
            dirty = true;

            events.TriggerEvent(new CodeReplacementClearEvent());
        }

        /// <summary>
        /// Inits replacers by defining then caching.
        /// </summary>
        private void PopulateReplacers()
        {
            // Resolved here, not at construction, so lookup happens only when the built-in codes
            // are first needed.
            collectionManager = Atto.Core.Get<CollectionManager>();
            projectManager = Atto.Core.Get<ProjectManager>();

            replacers["name"] = new CodeReplacementEntry("name", I2.Loc.ScriptLocalization.Variables.Name, (card) => { return collectionManager.GetCardName(card.Id); });
            replacers["amount"] = new CodeReplacementEntry("amount", I2.Loc.ScriptLocalization.Variables.Amount, (card) => { return card.Amount.ToString(); });
            replacers["set"] = new CodeReplacementEntry("set", I2.Loc.ScriptLocalization.Variables.Set, (card) => { return collectionManager.CardCollection.FindCardSet(x => x.Id == card.CardSetId).Name; });
            replacers["collection"] = new CodeReplacementEntry("collection", I2.Loc.ScriptLocalization.Variables.Collection, (card) => { return projectManager.NameWithoutExtension; });
            replacers["blueprint"] = new CodeReplacementEntry("blueprint", I2.Loc.ScriptLocalization.Variables.Blueprint, (card) => { return projectManager.Formats.Find(x => x.Id == card.FormatId).Name; });
            // One-based position of the card within its set's card list; for example, the third
            // card in the set gives "3".
            replacers["#"] = new CodeReplacementEntry("#", I2.Loc.ScriptLocalization.Variables.Number, (card) => { return (collectionManager.CardCollection.FindCardSet(x => x.Id == card.CardSetId).CardList.FindIndex(x => x.Id == card.Id) + 1).ToString(); });
            replacers["##"] = new CodeReplacementEntry("##", I2.Loc.ScriptLocalization.Variables.CollectionNumber, (card) => { return collectionManager.GetCollectionNumber(card.Id).ToString(); });
            replacers["@"] = new CodeReplacementEntry("@", I2.Loc.ScriptLocalization.Variables.CardCount, (card) =>
            {
                // Sums Amount over all cards in the card's set; for example, amounts 2, 3 and 1
                // give "6", unlike "#", which is a position.
                var set = collectionManager.CardCollection.FindCardSet(x => x.Id == card.CardSetId);
                int amount = 0;
                for (int i = 0; i < set.CardList.Count; i++)
                    amount += set.CardList[i].Amount;
                return amount.ToString();
            });
            replacers["@@"] = new CodeReplacementEntry("@@", I2.Loc.ScriptLocalization.Variables.CollectionCardCount, (card) => { return collectionManager.CardCollection.TotalCardCount.ToString(); });

            // Built after all entries are defined, so the cache holds every built-in code.
            replacersCache = new List<CodeReplacementEntry>(replacers.Values);
        }
    }
}
