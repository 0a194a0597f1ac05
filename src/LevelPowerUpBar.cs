/*
 * Tracks which board tokens the dragged power-up would hit and shows the info popup for power-up
 * buttons. PowerUpUse sets ActivePowerUp when a drag starts and clears it on drop. While it is
 * set, Update recomputes TokensAfetados each time Board.board.TokenMouseOver changes. PowerUpUse
 * then reads TokenEmFoco and TokensAfetados to apply the effect.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelPowerUpBar : MonoBehaviour
{
    public PowerUpUse       ActivePowerUp;
    public List<Token>      TokensAfetados = new List<Token>();
    public Token            TokenEmFoco;
 
    public CanvasGroup Help;
    public TextMeshProUGUI HelpDescription;
    [Header("PowerUp Info")]
    public CanvasGroup PowerUpInfo;
    public TextMeshProUGUI labelPowerUpName;
    public TextMeshProUGUI labelPowerUpUseInfo;
    public List<PowerUp> LevelPowerUpList = new List<PowerUp>();

    /// <summary>
    /// Returns the first button whose type matches, or null.
    /// </summary>
    public PowerUp GetLevelPowerUp(PowerUpType powerUp)
    {
        foreach (var p in LevelPowerUpList)
        {
            if (p.PowerUpType == powerUp)
                return p;
        }

        return null;
    }

    void Update()
    {
        // With no power-up in hand, the target list is emptied every frame.
        if (!ActivePowerUp)
            TokensAfetados.Clear();
        
        if (Main.main.IsCheatEnabled)
        {
            if (Input.GetKeyDown(KeyCode.U))
            {
                foreach (var p in LevelPowerUpList)
                {
                    p.PowerUpSave.Locked = false;
                    p.gameObject.SetActive(true);
                }
            }
        }
        
        // Recomputes only when the hovered token changes; TokenEmFoco itself is only updated while
        // a power-up is active.
        if (Board.board.TokenMouseOver == TokenEmFoco || !ActivePowerUp)
            return;
        if (TokensAfetados.Count > 0)
            TokensAfetados.Clear();
        TokenEmFoco = Board.board.TokenMouseOver;
        if (!TokenEmFoco)
            return;
        switch (ActivePowerUp.PowerUp.PowerUpType)
        {
            case PowerUpType.Breaker:
                // Breaker targets the hovered token alone, and only when PodeSerMorto allows it.
                if (TokenEmFoco.PodeSerMorto())
                    TokensAfetados.Add(TokenEmFoco);
                break;
            case PowerUpType.AllOfaKind:
                // AllOfaKind needs a hovered token of type Token whose PresoPattern is None. It
                // then collects the token of every visible tab that is of type Token with the same
                // TokenId, scanning both dimensions of Tabs up to their inclusive upper bounds.
                if (TokenEmFoco.Info.TipoToken == TipoToken.Token && TokenEmFoco.PresoPattern == TabObstacle.None)
                {
                    var tabs = Board.board.Tabs;
                    var upperBoundX = tabs.GetUpperBound(0);
                    var upperBoundY = tabs.GetUpperBound(1);
                    for (var x = tabs.GetLowerBound(0); x <= upperBoundX; x++)
                    {
                        for (var y = tabs.GetLowerBound(1); y <= upperBoundY; y++)
                        {
                            var tab = tabs[x,y];
                            if (tab.IsInvisible())
                                continue;
                            
                            if (tab.Token == null || tab.Token.TokenId != TokenEmFoco.TokenId ||
                                tab.Token.Info.TipoToken != TipoToken.Token)
                            {
                                continue;
                            }
                            
                            TokensAfetados.Add(tab.Token);
                        }
                    }
                    
                    // The seed is the whole seconds of Time.time, so recomputing within the same
                    // second gives the same order, which is the order the targets are struck.
                    TokensAfetados.Shuffle(new System.Random((int)Time.time));
                    
                    // Makes sure the hovered token is a target even if the scan skipped it.
                    if (!TokensAfetados.Contains(TokenEmFoco))
                        TokensAfetados.Add(TokenEmFoco);
                }

                break;
            // Other types, such as Shuffle, collect no targets.
            default:
                return;
        }
    }


    public PowerUp GetPowerUp(PowerUpType powerup)
    {
        foreach (var p in LevelPowerUpList)
        {
            if (p.PowerUpType == powerup)
                return p;
        }
        return null;
    }
    
    /// <summary>
    /// Ignored while a power-up is being dragged. Alpha is reset to 0 before the fade so the popup
    /// fades in on every call.
    /// </summary>
    public void ShowInfo(PowerUp PowerUp)
    {
        if (ActivePowerUp != null)
            return;
        labelPowerUpName.text = I2.Loc.LocalizationManager.GetTermTranslation(PowerUp.nameTag());
        labelPowerUpUseInfo.text = I2.Loc.LocalizationManager.GetTermTranslation(PowerUp.useinfoTag());
        
        PowerUpInfo.transform.position = PowerUp.transform.position.Translate(-150, 0, 0);
        PowerUpInfo.gameObject.SetActive(true);
        PowerUpInfo.alpha = 0;
        PowerUpInfo.DOFade(1f,0.25f);
    }

    public void HideInfo()
    {
        // Hides at once, with no fade.
        PowerUpInfo.gameObject.SetActive(false);
    }
}
