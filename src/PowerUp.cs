/*
 * Button for one power-up type in the level bar. OnEnable loads the player's PowerUpSave for
 * PowerUpType and refreshes the padlock, count label and button. Update shows the draggable
 * PowerUpUse child whenever the saved Qtde is above zero. The tag methods give LevelPowerUpBar the
 * localization keys for the info popup.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PowerUp : MonoBehaviour
{
    [Header("Editor")]
    public Image      PowerUpImage;
    public PowerUpUse PowerUpUse;
    public TextMeshProUGUI labelQtde;
    public Image PadLock;
    public Image RedCircle;
    public Button Button;
    [Header("Config")]
    public int        Price1;
    public int        Price3;
    public int        Price5;
    [Header("Runtime")]
    public PowerUpType PowerUpType;
    public PowerUpSave PowerUpSave;
    public bool        UsingPowerUp;

    public void Buy()
    {
        LevelInterface.instance.formPowerUp.Show(this);
    }

    void OnEnable()
    {
        PowerUpSave = Main.main.player.SaveData.GetPowerUpSave(PowerUpType);
        UpdatePowerUpInfo();
    }

    public void UpdatePowerUpInfo()
    {
        // A padlock shows when locked and the red circle otherwise. The button is clickable only
        // when unlocked and out of stock, which is the state where the label reads +.
        PadLock.gameObject.SetActive(PowerUpSave.Locked);
        RedCircle.gameObject.SetActive(!PowerUpSave.Locked);
        labelQtde.text = PowerUpSave.Qtde>0? PowerUpSave.Qtde.ToString() : "+";
        Button.interactable = !PowerUpSave.Locked && !(PowerUpSave.Qtde > 0);
    }

    void Update()
    {
        // Skipped while UsingPowerUp is set, so the PowerUpUse object stays active through its
        // animation even after the last one is spent.
        if (!UsingPowerUp)
        {
            PowerUpUse.gameObject.SetActive(PowerUpSave.Qtde>0);
        }
    }

    public void HideQtde()
    {
        labelQtde.transform.parent.GetComponent<CanvasGroup>().DOFade(0f, 0.25f);
    }
    
    public void ShowQtde()
    {
        // Starts a fade only when the count is not already fully shown.
        if (labelQtde.transform.parent.GetComponent<CanvasGroup>().alpha < 1)
            labelQtde.transform.parent.GetComponent<CanvasGroup>().DOFade(1f, 0.25f);
    }

    public string nameTag()
    {
        switch (PowerUpType)
        {
            case PowerUpType.Breaker:
                return "Global/powerup1";
            case PowerUpType.Shuffle:
                return "Global/powerup2";
            case PowerUpType.AllOfaKind:
                return "Global/powerup3";
            // Types without a key here get an empty string.
            default:
                return "";
        }
    }
    public string descTag()
    {
        switch (PowerUpType)
        {
            case PowerUpType.Breaker:
                return "Global/powerup1desc";
            case PowerUpType.Shuffle:
                return "Global/powerup2desc";
            case PowerUpType.AllOfaKind:
                return "Global/powerup3desc";
            default:
                return "";
        }
    }
    public string useinfoTag()
    {
        switch (PowerUpType)
        {
            case PowerUpType.Breaker:
                return "Global/powerup1useinfo";
            case PowerUpType.Shuffle:
                return "Global/powerup2useinfo";
            case PowerUpType.AllOfaKind:
                return "Global/powerup3useinfo";
            default:
                return "";
        }
    }
}
