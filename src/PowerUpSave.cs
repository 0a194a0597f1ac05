/*
 * Saved per-player state for one power-up type: its Locked flag and its held count, Qtde.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PowerUpSave
{
    public PowerUpType PowerUpType;
    public bool Locked;
    public int Qtde;
}
