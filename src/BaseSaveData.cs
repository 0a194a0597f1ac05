/*
 * Holds the options and player list shared by every save, plus a snapshot of the options for
 * cancelling the options dialog. Backup copies the four option values into fields marked
 * NonSerialized, so the copy is never written to the save file. Restore copies them back and
 * reapplies each one through Main.main. Backup must run before Restore, or Restore brings back the
 * zero and false defaults of those fields.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine.Animations;


[System.Serializable]
public class BaseSaveData
{
    public int                  ActivePlayerIndex       = 0;
    public bool                 CustomCursor            = true;
    public bool                 FullScreen              = true;
    public float                MusicVolume             = 0.7f;
    public float                SfxVolume               = 0.7f;
    /// <summary>
    /// Empty until Load fills it, either from a save or from the system language.
    /// </summary>
    public string               GameLanguage            = "";
    /// <summary>
    /// Defaults to true, and Main's Load also forces it to true for a full build.
    /// </summary>
    public bool                 UnlockedGame            = true;
    public List<Player>         playerList              = new List<Player>();
    
    [NonSerialized]
    bool                        _CustomCursor;
    [NonSerialized]
    bool                        _FullScreen;
    [NonSerialized]
    float                       _SfxVolume;
    [NonSerialized]
    float                       _MusicVolume;

    /// <summary>
    /// Keep the current options so they can be restored if the CANCEL button is pressed
    /// </summary>
    public virtual void Backup()
    {
        _FullScreen                 = FullScreen;
        _MusicVolume                = MusicVolume;
        _SfxVolume                  = SfxVolume;
        _CustomCursor               = CustomCursor;
    }

    /// <summary>
    /// Restore the previous saved items if the CANCEL button is pressed on OPTIONS dialog
    /// </summary>
    public virtual void Restore()
    {
        FullScreen          = _FullScreen;
        MusicVolume         = _MusicVolume;
        SfxVolume           = _SfxVolume;
        CustomCursor        = _CustomCursor;

        Main.main.SetFullScreen(FullScreen);
        Main.main.SetMusicVolume(MusicVolume);
        Main.main.SetSFXVolume(SfxVolume);
        Main.main.SetCustomCursor(CustomCursor);
    }

    /// <summary>
    /// Check if a player with this name exists, returning true if it exists or false if not
    /// </summary>
    public virtual bool TemPlayer(string text)
    {
        bool    Ret     = false;
        // The match is exact and case-sensitive, and the loop stops at the first player with that
        // name.
        foreach (Player user in playerList)
        {
            if (user.Name == text)
            {
                Ret     = true;
                break;
            }
        }
        return Ret;
    }

}
