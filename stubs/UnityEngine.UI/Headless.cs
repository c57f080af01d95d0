// Stand-in for the player's mouse and keyboard on the UI (headless host support, not Unity API): click, type, drag, hover, read the screen.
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
                var handlers = Handlers<IPointerClickHandler>(t);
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
        /// Drags the object as a pointer would: the drag goes to the nearest object, from this one up its parents, with
        /// an enabled IDragHandler. Its handlers get OnBeginDrag and OnDrag by the delta; after a frame (nextFrame),
        /// a still OnDrag and OnEndDrag: the pointer rests before it lets go, so nothing is flung. False if there is no handler.
        /// </summary>
        public static bool Drag(GameObject go, Vector2 delta, System.Action nextFrame)
        {
            if (go == null || !go.activeInHierarchy || !ReceivesPointer(go.transform)) return false;
            var t = go.transform;
            while (t != null && Handlers<IDragHandler>(t).Count == 0) t = t.parent;
            if (t == null) return false;
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerDrag = t.gameObject, dragging = true };
            foreach (var h in Handlers<IBeginDragHandler>(t)) h.OnBeginDrag(data);
            data.delta = delta;
            foreach (var h in Handlers<IDragHandler>(t)) h.OnDrag(data);
            nextFrame();
            data.delta = Vector2.zero;
            foreach (var h in Handlers<IDragHandler>(t)) h.OnDrag(data);
            data.dragging = false;
            foreach (var h in Handlers<IEndDragHandler>(t)) h.OnEndDrag(data);
            return true;
        }

        private static GameObject _hovered;

        /// <summary>
        /// Moves the pointer onto the object: the last hovered object and its parents that the new one is not under get
        /// OnPointerExit, then the object and its parents that were not already under the pointer get OnPointerEnter.
        /// False if the object is inactive or hidden from the pointer.
        /// </summary>
        public static bool Hover(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || !ReceivesPointer(go.transform)) return false;
            var entered = Chain(go);
            var left = Chain(_hovered);
            var data = new PointerEventData(EventSystem.current) { pointerEnter = go };
            foreach (var t in left)
                if (!entered.Contains(t))
                    foreach (var h in Handlers<IPointerExitHandler>(t)) h.OnPointerExit(data);
            foreach (var t in entered)
                if (!left.Contains(t))
                    foreach (var h in Handlers<IPointerEnterHandler>(t)) h.OnPointerEnter(data);
            _hovered = go;
            return true;
        }

        /// <summary>The object and its parents (none for a missing or destroyed object).</summary>
        private static List<Transform> Chain(GameObject go)
        {
            var chain = new List<Transform>();
            for (var t = go != null ? go.transform : null; t != null; t = t.parent) chain.Add(t);
            return chain;
        }

        private static List<T> Handlers<T>(Transform t) where T : class
        {
            var handlers = new List<T>();
            foreach (var b in t.GetComponents<MonoBehaviour>())
                if (b is T h && b.isActiveAndEnabled) handlers.Add(h);
            return handlers;
        }

        /// <summary>
        /// The screen: in hierarchy order, the non-empty texts of every Text / TMP_Text that is active and enabled, and
        /// the sprite of every such Image that shows one (not fully transparent), as [sprite name]; skipping what lies
        /// under a CanvasGroup with alpha 0.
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
                string s = b is Text text ? text.text : b is TMP_Text tmp ? tmp.text
                    : b is Image image && image.sprite != null && image.color.a > 0f ? "[" + SpriteName(image.sprite) + "]" : null;
                if (!string.IsNullOrEmpty(s)) result.Add(s);
            }
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), result);
        }

        /// <summary>A sprite's name; one made at run time from a downloaded image has none, and goes by its size.</summary>
        private static string SpriteName(Sprite sprite) =>
            sprite.name != "" ? sprite.name : "sprite " + sprite.rect.width + "x" + sprite.rect.height;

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
