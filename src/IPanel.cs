using UnityEngine;
using UnityEngine.Events;

namespace IdleDefense
{
    /// <summary>
    /// A screen that MenuScene shows, stacks for the back key and hides.
    /// </summary>
    public interface IPanel
    {
        GameObject gameObject { get; }

        bool active { get; set; }

        PanelType panelType { get; }

        UnityAction onDidShowEvent { get; set; }

        UnityAction onDidHideEvent { get; set; }

        /// <summary>
        /// Hides at once, without any closing animation, and raises onDidHideEvent.
        /// </summary>
        void forceToHide();

        void initialize();

        bool isInitialized();
    }
}
