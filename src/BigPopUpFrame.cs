using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    /// <summary>
    /// Frame of a big pop-up: the close button and the hubs the header and the content are built
    /// into.
    /// </summary>
    public class BigPopUpFrame : MonoBehaviour
    {
        public Button btnCloseFrame;
        public Transform headerHub;
        public Transform contentHub;
    }
}
