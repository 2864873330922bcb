/*
 * Shows one page of a list at a time. Awake activates only the first page, and Next hides the
 * current page and shows the following one. Stepping past the last page calls the overridable
 * OnFinished hook.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPageSequence : MonoBehaviour
{
    private int currentIndex;
    public GameObject[] Pages;

    private void Awake()
    {
        if (Pages != null && Pages.Length > 0)
        {
            foreach (var item in Pages)
            {
                item.SetActive(false);
            }

            Pages[0].SetActive(true);
        }
    }

    public void SkipTo(int page)
    {
        if (page < Pages.Length && page > 0)
        {
            Pages[currentIndex].SetActive(false);
            Pages[page].SetActive(true);
            currentIndex = page;
        }
    }

    public void Next()
    {
        // The post-increment hides the page at the old index, after which currentIndex points at
        // the next page.
        Pages[currentIndex++].SetActive(false);

        if (currentIndex < Pages.Length)
        {
            Pages[currentIndex].SetActive(true);
            return;
        }

        OnFinished();
    }

    protected virtual void OnFinished()
    {

    }
}
