/*
 * Shows the dialog for buying a booster with gems and applies the purchase. Show copies the
 * booster's save record, name, description, sprite and three prices into the dialog, then opens
 * it. Each Buy method charges its stored price through UseGems. If that succeeds, it adds 1, 3 or 5
 * to the record's Qtde and closes the dialog. OnDisable runs whenever the dialog goes away,
 * bought or not, and refreshes the level's booster display.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class formPowerUp : MonoBehaviour
{

    [Header("Editor")]
    public Image PowerUpImage;
    public Image PowerUpImage1;
    public Image PowerUpImage3;
    public Image PowerUpImage5;
    public TextMeshProUGUI labelPowerUpName;
    public TextMeshProUGUI labelPowerUpDescription;
    public TextMeshProUGUI labelPrice1;
    public TextMeshProUGUI labelPrice3;
    public TextMeshProUGUI labelPrice5;
    public Button btBuy1;
    public Button btBuy3;
    public Button btBuy5;

    [Header("Runtime")]

    public int Price1;
    public int Price3;
    public int Price5;


    /// <summary>
    /// The record that Buy1, Buy3 and Buy5 increase. It is set on every Show, so a purchase always
    /// goes to the booster shown most recently.
    /// </summary>
    public PowerUpSave PowerUpSave;
    public void Show(PowerUp powerUp)
    {
        this.PowerUpSave = powerUp.PowerUpSave;
        // A negative count is raised to zero before showing, so later purchases start counting
        // from zero.
        if (this.PowerUpSave.Qtde < 0) this.PowerUpSave.Qtde = 0;
        labelPowerUpName.text = I2.Loc.LocalizationManager.GetTermTranslation(powerUp.nameTag());
        labelPowerUpDescription.text = I2.Loc.LocalizationManager.GetTermTranslation(powerUp.descTag());

        // Types not listed here leave PowerUpImage with whatever sprite it had before. The three
        // pack images below copy that sprite.
        switch (powerUp.PowerUpSave.PowerUpType)
        {
            case PowerUpType.Breaker:
                PowerUpImage.sprite = Board.board.getTokenSprite("powerup_breaker");
                break;
            case PowerUpType.Shuffle:
                PowerUpImage.sprite = Board.board.getTokenSprite("powerup_shuffle");
                break;
            case PowerUpType.AllOfaKind:
                PowerUpImage.sprite = Board.board.getTokenSprite("poweup_all_of_a_kind");
                break;
            default:
                break;
        }

        Dialogs.ShowDialog(gameObject);

        // The prices are kept in fields because the Buy methods run later from button clicks and
        // no longer have the PowerUp object.
        Price1 = powerUp.Price1;
        Price3 = powerUp.Price3;
        Price5 = powerUp.Price5;

        labelPrice1.text = String.Format("<sprite name=gem> {0}", powerUp.Price1);
        labelPrice3.text = String.Format("<sprite name=gem> {0}", powerUp.Price3);
        labelPrice5.text = String.Format("<sprite name=gem> {0}", powerUp.Price5);

        this.PowerUpImage1.sprite = this.PowerUpImage.sprite;
        this.PowerUpImage3.sprite = this.PowerUpImage.sprite;
        this.PowerUpImage5.sprite = this.PowerUpImage.sprite;
    }

    public void Buy1()
    {
        // When UseGems returns false, the method stops here: the dialog stays open and Qtde does
        // not change. The last argument is the button position moved by 100 on the y axis.
        if (Main.main.player.UseGems(Price1, btBuy1.rectTransform(), GameUtils.Translate(btBuy1.transform.position, 0, 100, 0)) == false) return;

        this.PowerUpSave.Qtde += 1;
        Dialogs.CloseDialog(gameObject);
    }

    public void Buy3()
    {
        if (Main.main.player.UseGems(Price3, btBuy3.rectTransform(), GameUtils.Translate(btBuy3.transform.position, 0, 100, 0)) == false) return;

        this.PowerUpSave.Qtde += 3;
        Dialogs.CloseDialog(gameObject);
    }

    public void Buy5()
    {
        if (Main.main.player.UseGems(Price5, btBuy5.rectTransform(), GameUtils.Translate(btBuy5.transform.position, 0, 100, 0)) == false) return;

        this.PowerUpSave.Qtde += 5;
        Dialogs.CloseDialog(gameObject);
    }


    /// <summary>
    /// Dialog closes from both the buy path and any other path end up here, so the level's booster
    /// display always refreshes after the dialog goes away.
    /// </summary>
    public void OnDisable()
    {       
        LevelInterface.instance.UpdatePowerUps();
    }
}
