/*
 * Handles the rate-this-game dialog: Show fills in the localised text and opens it through
 * Dialogs, and each of the three buttons plays a click, updates RateControl's stored state where
 * needed and closes it.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;

public class formRate : MonoBehaviour
{
    public UnityEngine.UI.Image Black;
    public TextMeshProUGUI labelRateText;
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RateNow()
    {
        MasterAudio.PlaySound("sfx-click");
        // DontAsk and the rated version are set before Save so both are written to preferences;
        // RateControl.RateNow then opens the store.
        RateControl.instance.DontAsk = true;
        RateControl.instance.LastVersionRated = MainBase.Version; 
        RateControl.instance.Save();
        RateControl.RateNow();
        Close();
    }

    public void RemindLater()
    {
        // Only closes, so the counters keep running and the prompt can come back.
        MasterAudio.PlaySound("sfx-click");
        Close();
    }

    public void NoThanks()
    {
        MasterAudio.PlaySound("sfx-click");
        RateControl.instance.DontAsk = true;
        RateControl.instance.Save();
        Close();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The form is moved 1000 units down before Dialogs takes it over.
        transform.Translate(0f, -1000f, 0f);
        Black.enabled = false;
        Dialogs.ShowDialog(transform.gameObject); 
        // The product name fills the {0} placeholder in the localised term.
        labelRateText.text = string.Format(LocalizationManager.GetTermTranslation("rategametext"), Application.productName);
    }
    
    private void Close()
    {
        Black.enabled = false;
        Dialogs.CloseDialog(transform.gameObject);
    }  
}
