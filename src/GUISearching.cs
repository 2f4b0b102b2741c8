/*
 * Shows a "Searching" label whose trailing dots cycle from zero to three every 0.25 seconds,
 * driven by InvokeRepeating from Start.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUISearching : MonoBehaviour
{
    protected static GUISearching		_instance	= null;
    public static GUISearching instance
    {
        get { return _instance; }
    }
    public TMPro.TextMeshPro searchingText;
    private int searchingTextIndex = 0;
    private List<string> searchingTexts = new List<string>();
    protected virtual void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        searchingTexts.Add("Searching");
        searchingTexts.Add("Searching .");
        searchingTexts.Add("Searching ..");
        searchingTexts.Add("Searching ...");
        InvokeRepeating("UpdateForSearchingText", 0.0001f, 0.25f);
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void UpdateForSearchingText()
    {
        // The index wraps to 0 after the fourth string, so the animation repeats forever.
        searchingText.text = searchingTexts[searchingTextIndex];
        searchingTextIndex++;
        if (searchingTextIndex >= searchingTexts.Count)
        {
            searchingTextIndex = 0;
        }
    }
}
