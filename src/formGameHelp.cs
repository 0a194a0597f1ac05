/*
 * Pages through help panels, showing only the current page and disabling the back button on the
 * first page and the forward button on the last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class formGameHelp : MonoBehaviour {

	// Use this for initialization
	void Start () {
        UpdateActivePage();
    }

    private void UpdateActivePage()
    {
        foreach(RectTransform tr in Pages){
            tr.gameObject.SetActive(false);
        }

        // ActivePage is 1-based: page n is Pages[n - 1].
        Pages[this.ActivePage - 1].gameObject.SetActive(true);

        btPrior.interactable = ActivePage > 1;
        btNext.interactable = ActivePage < Pages.Count;
    }

    public void Prior()
    {
        this.ActivePage--;

        if (this.ActivePage < 1)
        {
            this.ActivePage = this.Pages.Count;
        }

        UpdateActivePage();
    }

    public void Next()
    {
        this.ActivePage++;

        // Wraps around: with 3 pages, Next from page 3 goes to page 1.
        if (this.ActivePage > this.Pages.Count)
        {
            this.ActivePage = 1;
        }

        UpdateActivePage();
    }

    public List<RectTransform> Pages = new List<RectTransform>();

    public Button btPrior;
    public Button btNext;

    public int ActivePage = 0;
}
