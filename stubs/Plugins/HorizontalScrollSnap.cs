// Stand-in for the Unity UI Extensions HorizontalScrollSnap (a carousel of pages): cards are copied from a
// template, laid side by side under content, and a page change snaps over a short lerp; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable]
        public class SelectionChangeStartEvent : UnityEvent { }
        [Serializable]
        public class SelectionChangeEndEvent : UnityEvent<int> { }

        const float SnapTime = 0.25f;

        public GameObject detailViewTemplate;
        public Transform content;
        /// <summary>
        /// Pages are laid out a fixed pageWidth apart in this stub, while the library's class sizes
        /// its pages from the RectTransform it sits on.
        /// </summary>
        public float pageWidth = 1080f;
        public SelectionChangeStartEvent OnSelectionChangeStartEvent = new SelectionChangeStartEvent();
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        List<GameObject> pages = new List<GameObject>();
        int currentPage;
        bool snapping;
        float snapElapsed, snapFrom;

        public int CurrentPage => currentPage;

        public GameObject GetDetailView()
        {
            var go = Instantiate(detailViewTemplate, content);
            go.SetActive(true);
            return go;
        }

        public T GetUIView<T>(GameObject go) => go.GetComponent<T>();

        public void AddChild(GameObject go)
        {
            go.transform.SetParent(content, false);
            pages.Add(go);
        }

        public void RemoveAllChildren(out GameObject[] removed)
        {
            removed = pages.ToArray();
            foreach (var go in removed)
                go.transform.SetParent(null, false);
            pages.Clear();
            currentPage = 0;
        }

        public void UpdateLayout()
        {
            for (int i = 0; i < pages.Count; i++)
                pages[i].transform.localPosition = new Vector3(i * pageWidth, 0, 0);
        }

        public void GoToScreen(int page)
        {
            page = Mathf.Clamp(page, 0, Mathf.Max(pages.Count - 1, 0));
            currentPage = page;
            snapping = true;
            snapElapsed = 0;
            snapFrom = content.localPosition.x;
            OnSelectionChangeStartEvent.Invoke();
        }

        public T GetCurrentView<T>() => pages.Count > 0 ? pages[currentPage].GetComponent<T>() : default(T);

        void Update()
        {
            if (!snapping)
                return;
            snapElapsed += Time.unscaledDeltaTime;
            var p = content.localPosition;
            p.x = Mathf.Lerp(snapFrom, -currentPage * pageWidth, snapElapsed / SnapTime);
            content.localPosition = p;
            if (snapElapsed >= SnapTime)
            {
                snapping = false;
                OnSelectionChangeEndEvent.Invoke(currentPage);
            }
        }
    }
}
