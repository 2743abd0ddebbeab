// Stand-in only, not Unity API: delivers pointer, drag and submit events to a GameObject's handlers as the
// EventSystem and its input module would (ExecuteEvents rules: every active, enabled handler component of the
// object; presses and drags bubble up to the first parent that handles them; a handler's exception is logged).
// No frames are stepped unless asked (Swipe's framesPerStep).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public static class PointerEvents
    {
        // ---- ExecuteEvents rules ----
        static IEnumerable<T> Handlers<T>(GameObject go)
        {
            if (go == null) return Enumerable.Empty<T>();
            return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
        }

        /// <summary>Calls the handler on every active, enabled component of the object implementing T; true if any.</summary>
        public static bool Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            bool any = false;
            foreach (T h in Handlers<T>(target))
            {
                any = true;
                try { call(h); } catch (Exception e) { EngineLoop.Report(e); }
            }
            return any;
        }

        /// <summary>The object itself or its nearest parent that has an active handler of type T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            Execute(handler, call);
            return handler;
        }

        // ---- pointer gestures ----
        /// <summary>A new pointer (left button) at a screen position; pointerId -1 is the mouse, 0.. are fingers.</summary>
        public static PointerEventData NewPointer(Vector2 position, int pointerId = -1)
        {
            return new PointerEventData(EventSystem.current) { position = position, pointerId = pointerId, button = PointerEventData.InputButton.Left };
        }

        static RaycastResult Hit(GameObject go, Vector2 position)
        {
            return new RaycastResult { gameObject = go, screenPosition = position, worldPosition = go != null ? go.transform.position : Vector3.zero };
        }

        /// <summary>Press on the object: deselects a different selection, OnPointerDown (bubbling), finds the press and drag handlers.</summary>
        public static PointerEventData PointerDown(GameObject target, PointerEventData data = null)
        {
            if (data == null) data = NewPointer(target != null ? (Vector2)target.transform.position : Vector2.zero);
            data.eligibleForClick = true;
            data.delta = Vector2.zero;
            data.dragging = false;
            data.useDragThreshold = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast = Hit(target, data.position);

            EventSystem es = EventSystem.current;
            if (GetEventHandler<ISelectHandler>(target) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);

            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? GetEventHandler<IPointerClickHandler>(target);
            float time = Time.unscaledTime;
            if (pressed != null && pressed == data.lastPress && time - data.clickTime < 0.3f) data.clickCount++;
            else data.clickCount = 1;
            data.clickTime = time;
            data.pointerPress = pressed;
            data.rawPointerPress = target;

            data.pointerDrag = GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null) Execute<IInitializePotentialDragHandler>(data.pointerDrag, h => h.OnInitializePotentialDrag(data));
            return data;
        }

        /// <summary>The topmost raycast-target UI graphic under a screen position, as the GraphicRaycaster finds it
        /// through the main camera: the last one in hierarchy order whose rect holds the point; null if none.</summary>
        static GameObject GraphicUnder(Vector2 position)
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            Ray ray = cam.ScreenPointToRay(position);
            GameObject top = null;
            foreach (GameObject root in GameObject.AllRoots())
                foreach (Transform t in root.IsAsset ? Enumerable.Empty<Transform>() : root.transform.SelfAndDescendants(false))
                {
                    UI.Graphic g = t.GetComponent<UI.Graphic>();
                    float enter;
                    if (g != null && g.isActiveAndEnabled && g.raycastTarget && new Plane(t.forward, t.position).Raycast(ray, out enter)
                        && g.rectTransform.rect.Contains(t.InverseTransformPoint(ray.GetPoint(enter))))
                        top = t.gameObject;
                }
            return top;
        }

        /// <summary>Release over the object (null: over the UI graphic under the pointer, if any): OnPointerUp on the
        /// pressed object, OnPointerClick if released over the pressed object and still eligible, then OnEndDrag if
        /// dragging.</summary>
        public static void PointerUp(GameObject over, PointerEventData data)
        {
            if (over == null) over = GraphicUnder(data.position);
            data.pointerCurrentRaycast = Hit(over, data.position);
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            GameObject clickHandler = GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            if (data.pointerDrag != null && data.dragging)
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.dragging = false;
            data.pointerDrag = null;
        }

        /// <summary>A tap: press and release on the object (a Button's onClick, a Toggle's switch, OnPointerClick...).</summary>
        public static PointerEventData Click(GameObject target, PointerEventData data = null)
        {
            data = PointerDown(target, data);
            PointerUp(target, data);
            return data;
        }

        /// <summary>Starts a drag of the object (pressing it first when no data is given): OnBeginDrag on the drag handler.</summary>
        public static PointerEventData BeginDrag(GameObject target, PointerEventData data = null)
        {
            if (data == null) data = PointerDown(target);
            if (data.pointerDrag == null) data.pointerDrag = GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag == null || data.dragging) return data;
            Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
            data.dragging = true;
            return data;
        }

        /// <summary>Moves the pointer to a screen position (delta set) over an object (null: nothing known under it) and
        /// sends OnDrag to data.pointerDrag (beginning the drag first if needed); a different pressed object gets
        /// OnPointerUp and loses its click, as in Unity.</summary>
        public static void Drag(PointerEventData data, Vector2 position, GameObject over = null)
        {
            data.delta = position - data.position;
            data.position = position;
            data.pointerCurrentRaycast = Hit(over, position);
            if (data.pointerDrag == null) return;
            if (!data.dragging)
            {
                Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
            }
            if (data.pointerPress != data.pointerDrag)
            {
                Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        /// <summary>Ends the drag by releasing the pointer over an object (see PointerUp).</summary>
        public static void EndDrag(PointerEventData data, GameObject over = null) { PointerUp(over, data); }

        /// <summary>A whole drag gesture: press on the target at `from`, move in `steps` to `to`, release over `dropOn`.
        /// With framesPerStep > 0 the engine steps that many frames after each event.</summary>
        public static PointerEventData Swipe(GameObject target, Vector2 from, Vector2 to, int steps = 5, GameObject dropOn = null, int pointerId = -1, int framesPerStep = 0)
        {
            PointerEventData data = PointerDown(target, NewPointer(from, pointerId));
            if (framesPerStep > 0) EngineLoop.Step(framesPerStep);
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                Drag(data, Vector2.Lerp(from, to, (float)i / steps), i == steps ? dropOn : null);
                if (framesPerStep > 0) EngineLoop.Step(framesPerStep);
            }
            PointerUp(dropOn, data);
            return data;
        }

        /// <summary>Submit (Enter) on the object, by default the selected one: OnSubmit on its handlers.</summary>
        public static void Submit(GameObject target = null)
        {
            EventSystem es = EventSystem.current;
            var data = new BaseEventData(es);
            Execute<ISubmitHandler>(target ?? es.currentSelectedGameObject, h => h.OnSubmit(data));
        }
    }
}
