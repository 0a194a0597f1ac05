/*
 * Sets the demo screen title from the player's saved level and provides button handlers that open
 * the store page or load the main menu scene.
 */
using UnityEngine;
using TMPro;

public class BuyNow : MonoBehaviour
{
    public TextMeshProUGUI labelTitle;
	// Use this for initialization
	void Start ()
    {
        // Saved level 17 or higher shows the demo-ended text; any lower level shows the demo text.
        if (Main.main.player.SaveData.Level >= 17)
            labelTitle.text = I2.Loc.LocalizationManager.GetTranslation("demoended");
        else
            labelTitle.text = I2.Loc.LocalizationManager.GetTranslation("demoversion");
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void Buy()
    {
        Application.OpenURL("https://store.example/buy");
    }

    public void MainMenu()
    {
        LoadingScreen.LoadLevel("mainmenu");
    }
}
