/*
 * Exposes an inspector-assigned list of output panel views through a read-only property that
 * returns the array itself.
 */
namespace CardCreator.UI {
    using CardCreator.Logic;
    using CardCreator.Models;
    using DG.Tweening;
    using I2.Loc;
    using UnityEngine;
    using UnityEngine.UI;

    public class OutputPanelManager : MonoBehaviour {

        [SerializeField]
        OutputPanelView[] outputPanelViews;

        public OutputPanelView[] OutputPanelViews {
            get {
                return outputPanelViews;
            }
        }
    }
}
