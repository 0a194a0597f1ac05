/*
 * Lets the player choose a game type and a difficulty, both stored in the current player's save
 * data. Opening the form copies the saved choices into the toggles. Each difficulty button stores
 * its mode at once and calls UpdateLabelGameMode, which sets the score bonus and redraws the
 * highlight colours and the localized description. The game type is read from its toggles only in
 * Ok, which then saves and closes the dialog.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class formGameMode : MonoBehaviour
{
    /// <summary>
    /// Game type choice; these toggles are read only in Ok.
    /// </summary>
    public Toggle cbTimed;
    public Toggle cbLimitedMovements;
    public Toggle cbRelaxed;

    /// <summary>
    /// Difficulty choice; each toggle's CanvasGroup and child label are restyled to mark the
    /// current mode.
    /// </summary>
    public Toggle ToggleCasual;
    public Toggle ToggleAdvanced;
    public Toggle ToggleExpert;

    public Image IconCasual;
    public Image IconAdvanced;
    public Image IconExpert;

    /// <summary>
    /// labelGameMode holds the title, labelGameModeDesc the main text, and the four numbered labels
    /// one line each.
    /// </summary>
    public TextMeshProUGUI labelGameMode;
    public TextMeshProUGUI labelGameModeDesc;
    public TextMeshProUGUI labelGameModeDesc1;
    public TextMeshProUGUI labelGameModeDesc2;
    public TextMeshProUGUI labelGameModeDesc3;
    public TextMeshProUGUI labelGameModeDesc4;

    void OnEnable()
    {
        // Each toggle mirrors one saved value, so in each row only the saved option starts on.
        this.cbRelaxed.isOn = Main.main.player.SaveData.GameType == GameType.Relaxed;
        this.cbTimed.isOn = Main.main.player.SaveData.GameType == GameType.Timed;
        this.cbLimitedMovements.isOn = Main.main.player.SaveData.GameType == GameType.MovesLimited;
        this.ToggleCasual.isOn = Main.main.player.SaveData.GameMode == GameMode.Casual;
        this.ToggleAdvanced.isOn = Main.main.player.SaveData.GameMode == GameMode.Advanced;
        this.ToggleExpert.isOn = Main.main.player.SaveData.GameMode == GameMode.Expert;

        // Runs after the toggles are set, so the labels and bonus match the saved mode even if no
        // button is pressed.
        UpdateLabelGameMode();
    }

    public void Casual()
    {
        // Stored straight into save data; Save is called only in Ok.
        Main.main.player.SaveData.GameMode = GameMode.Casual;
        UpdateLabelGameMode();
    }

    public void Advanced()
    {
        Main.main.player.SaveData.GameMode = GameMode.Advanced;
        UpdateLabelGameMode();
    }

    public void Expert()
    {
        Main.main.player.SaveData.GameMode = GameMode.Expert;
        UpdateLabelGameMode();
    }

    public void UpdateLabelGameMode()
    {
        // The bonus is rebuilt from zero on every call, so switching modes never stacks it: Casual
        // 0, Advanced 0.2, Expert 0.4.
        Main.main.player.SaveData.BonusMultiplier = 0;

        switch (Main.main.player.SaveData.GameMode)
        {
            case GameMode.Casual:
                // The chosen difficulty's toggle is fully opaque and the other two are dimmed to
                // 30%.
                ToggleCasual.GetComponent<CanvasGroup>().alpha = 1;
                ToggleAdvanced.GetComponent<CanvasGroup>().alpha = 0.3f;
                ToggleExpert.GetComponent<CanvasGroup>().alpha = 0.3f;
                break;
            case GameMode.Advanced:
                Main.main.player.SaveData.BonusMultiplier += .2f;
                ToggleCasual.GetComponent<CanvasGroup>().alpha = 0.3f;
                ToggleAdvanced.GetComponent<CanvasGroup>().alpha = 1;
                ToggleExpert.GetComponent<CanvasGroup>().alpha = 0.3f;
                break;
            case GameMode.Expert:
                Main.main.player.SaveData.BonusMultiplier += .4f;
                ToggleCasual.GetComponent<CanvasGroup>().alpha = 0.3f;
                ToggleAdvanced.GetComponent<CanvasGroup>().alpha = 0.3f;
                ToggleExpert.GetComponent<CanvasGroup>().alpha = 1;
                break;
        }

        // A second pass over the same mode sets icon tints, label colours and texts; for a mode
        // not listed here, only the bonus changes, and it stays 0.
        switch (Main.main.player.SaveData.GameMode)
        {
            case GameMode.Casual:
                // The selected icon gets a white tint and the others dark grey; the selected label
                // uses the darker blue and the others the lighter one.
                IconCasual.color = Color.white;
                IconAdvanced.color = new Color32(90, 90, 90, 255);
                IconExpert.color = new Color32(90, 90, 90, 255);
                ToggleCasual.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(43, 77, 93, 255);
                ToggleAdvanced.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(70, 157, 202, 255);
                ToggleExpert.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(70, 157, 202, 255);
                // Terms follow the pattern Global/ plus the mode name plus title, text, or 1 to 4,
                // one per label.
                labelGameMode.text = LocalizationManager.GetTermTranslation("Global/casualtitle");
                labelGameModeDesc.text = LocalizationManager.GetTermTranslation("Global/casualtext");
                labelGameModeDesc1.text = LocalizationManager.GetTermTranslation("Global/casual1");
                labelGameModeDesc2.text = LocalizationManager.GetTermTranslation("Global/casual2");
                labelGameModeDesc3.text = LocalizationManager.GetTermTranslation("Global/casual3");
                labelGameModeDesc4.text = LocalizationManager.GetTermTranslation("Global/casual4");
                break;
            case GameMode.Advanced:
                IconCasual.color = new Color32(90, 90, 90, 255);
                IconAdvanced.color = Color.white;
                IconExpert.color = new Color32(90, 90, 90, 255);
                ToggleCasual.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(70, 157, 202, 255);
                ToggleAdvanced.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(43, 77, 93, 255);
                ToggleExpert.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(70, 157, 202, 255);
                labelGameMode.text = LocalizationManager.GetTermTranslation("Global/advancedtitle");
                labelGameModeDesc.text = LocalizationManager.GetTermTranslation("Global/advancedtext");
                labelGameModeDesc1.text = LocalizationManager.GetTermTranslation("Global/advanced1");
                labelGameModeDesc2.text = LocalizationManager.GetTermTranslation("Global/advanced2");
                labelGameModeDesc3.text = LocalizationManager.GetTermTranslation("Global/advanced3");
                labelGameModeDesc4.text = LocalizationManager.GetTermTranslation("Global/advanced4");
                break;
            case GameMode.Expert:
                IconCasual.color = new Color32(90, 90, 90, 255);
                IconAdvanced.color = new Color32(90, 90, 90, 255);
                IconExpert.color = Color.white;
                ToggleCasual.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(70, 157, 202, 255);
                ToggleAdvanced.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(70, 157, 202, 255);
                ToggleExpert.GetComponentInChildren<TextMeshProUGUI>().color = new Color32(43, 77, 93, 255);
                labelGameMode.text = LocalizationManager.GetTermTranslation("Global/experttitle");
                labelGameModeDesc.text = LocalizationManager.GetTermTranslation("Global/experttext");
                labelGameModeDesc1.text = LocalizationManager.GetTermTranslation("Global/expert1");
                labelGameModeDesc2.text = LocalizationManager.GetTermTranslation("Global/expert2");
                labelGameModeDesc3.text = LocalizationManager.GetTermTranslation("Global/expert3");
                labelGameModeDesc4.text = LocalizationManager.GetTermTranslation("Global/expert4");
                break;
        }
    }

    /// <summary>
    /// The type is picked by priority: Relaxed if its toggle is on, then Timed; if neither is on,
    /// MovesLimited is used even when its own toggle is off.
    /// </summary>
    public void Ok()
    {
        if (cbRelaxed.isOn)
        {
            Main.main.player.SaveData.GameType = GameType.Relaxed;
        }
        else if (cbTimed.isOn)
        {
            Main.main.player.SaveData.GameType = GameType.Timed;
        }
        else
        {
            Main.main.player.SaveData.GameType = GameType.MovesLimited;
        }

        // Saves the type set here together with the mode and bonus set earlier by the difficulty
        // buttons, then closes.
        Main.main.Save();
        Dialogs.CloseDialog(gameObject);
    }
}
