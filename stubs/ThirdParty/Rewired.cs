// Stand-in for Rewired's ControlMapper (Rewired.UI.ControlMapper): the key-binding screen's open/close state.
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        public bool isOpen { get; private set; }

        public void Open()
        {
            isOpen = true;
        }

        /// <summary>Closes the screen; with save the bindings would be kept (there are none headless).</summary>
        public void Close(bool save)
        {
            isOpen = false;
        }
    }
}
