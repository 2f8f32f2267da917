/*
 * Pairs a task name with the IEnumerator routine that performs it, both fixed at construction.
 */
using System.Collections;

namespace CardCreator.Models {

    public class ExportManagerTask {

        public string TaskName { get; private set; }
        public IEnumerator Routine { get; private set; }

        public ExportManagerTask(string taskName, IEnumerator routine) {
            TaskName    = taskName;
            Routine     = routine;
        }
    }
}
