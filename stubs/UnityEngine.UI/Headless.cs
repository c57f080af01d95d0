// Stand-in for the player's mouse and keyboard on the UI (headless host support, not Unity API): click, type, read the screen.
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Headless
{
    public static class UIInput
    {
        /// <summary>
        /// Clicks the object as a pointer would: the click goes to the nearest object, from this one up its parents,
        /// with an enabled IPointerClickHandler (Button, Toggle, EventTrigger...), and every such handler there gets
        /// OnPointerClick. False if the object is inactive, behind a CanvasGroup that blocks raycasts, has no handler,
        /// or its Selectable is not interactable.
        /// </summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || !ReceivesPointer(go.transform)) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<IPointerClickHandler>();
                foreach (var b in t.GetComponents<MonoBehaviour>())
                    if (b is IPointerClickHandler h && b.isActiveAndEnabled) handlers.Add(h);
                if (handlers.Count == 0) continue;

                bool clicked = false;
                foreach (var h in handlers)
                {
                    if (h is Selectable s && !s.IsInteractable()) continue;
                    var data = new PointerEventData(EventSystem.current)
                    {
                        button = PointerEventData.InputButton.Left,
                        clickCount = 1,
                        pointerPress = t.gameObject,
                        pointerEnter = go,
                    };
                    h.OnPointerClick(data);
                    clicked = true;
                }
                return clicked;
            }
            return false;
        }

        /// <summary>
        /// Types into the InputField / TMP_InputField on the object: selects it, sets its text (onValueChanged),
        /// then ends the edit as Enter does (onSubmit for TMP, then onEndEdit). On a Dropdown / TMP_Dropdown it
        /// chooses the option with that text; on a Slider it drags to that value. False if there is no such enabled, interactable control.
        /// </summary>
        public static bool Type(GameObject go, string text)
        {
            if (go == null || !go.activeInHierarchy || !ReceivesPointer(go.transform)) return false;

            var input = go.GetComponent<InputField>();
            if (Usable(input))
            {
                input.Select();
                input.ActivateInputField();
                input.text = text;
                input.DeactivateInputField();
                return true;
            }

            var tmpInput = go.GetComponent<TMP_InputField>();
            if (Usable(tmpInput))
            {
                tmpInput.Select();
                tmpInput.ActivateInputField();
                tmpInput.text = text;
                tmpInput.onSubmit.Invoke(tmpInput.text);
                tmpInput.DeactivateInputField();
                return true;
            }

            var dropdown = go.GetComponent<Dropdown>();
            if (Usable(dropdown))
            {
                int i = dropdown.options.FindIndex(o => o.text == text);
                if (i < 0) return false;
                dropdown.value = i;
                return true;
            }

            var tmpDropdown = go.GetComponent<TMP_Dropdown>();
            if (Usable(tmpDropdown))
            {
                int i = tmpDropdown.options.FindIndex(o => o.text == text);
                if (i < 0) return false;
                tmpDropdown.value = i;
                return true;
            }

            var slider = go.GetComponent<Slider>();
            if (Usable(slider) && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v))
            {
                slider.value = v;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The screen: in hierarchy order, the non-empty texts of every Text / TMP_Text that is active and enabled,
        /// skipping what lies under a CanvasGroup with alpha 0.
        /// </summary>
        public static IEnumerable<string> VisibleTexts()
        {
            var result = new List<string>();
            foreach (var go in UnityEngine.Headless.Engine.AllGameObjects())
                if (go != null && go.transform.parent == null)
                    Collect(go.transform, result);
            return result;
        }

        private static void Collect(Transform t, List<string> result)
        {
            if (!t.gameObject.activeSelf) return;
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return;

            foreach (var b in t.GetComponents<MonoBehaviour>())
            {
                if (!b.enabled) continue;
                string s = b is Text text ? text.text : b is TMP_Text tmp ? tmp.text : null;
                if (!string.IsNullOrEmpty(s)) result.Add(s);
            }
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), result);
        }

        private static bool Usable(Selectable s) => s != null && s.isActiveAndEnabled && s.IsInteractable();

        /// <summary>False when a CanvasGroup above hides the object from the pointer (blocksRaycasts off).</summary>
        private static bool ReceivesPointer(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return false;
            }
            return true;
        }
    }
}
