/*
 * Data asset for one store building: its prefab, sprite, category, coin and gem prices, XP
 * threshold, construction effect placement, unlock dialog and task values. ItemName is the key for
 * the player's unlock lists and for localization terms.
 */
using System;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "StoreItem", menuName = "Store Item", order = 1)]
public class CityStoreItem : ScriptableObject
{
    [Header("Config")] public Transform Prefab;
    public Sprite Sprite;
    public CityStoreItemCategory Category;
    public string ItemName;
    public int PriceCoin;
    public int PriceGem;
    public int XPToUnlock = 1;
    public Transform ConstructionEffect;

    /// <summary>
    /// True when the threshold is at least 1, the player's XP has reached it and the name is not
    /// yet unlocked, e.g. XPToUnlock 5 with XP 7 gives true; a threshold of 0 never needs
    /// unlocking.
    /// </summary>
    public bool NeedUnLockNow => XPToUnlock >= 1 && XPToUnlock <= Main.main.player.SaveData.XP &&
                                 !Main.main.player.SaveData.StoreItemUnlocked.Contains(ItemName);

    [Header("Construction Effect")] public Vector3 ConstructNormalPos = new Vector3(25, 0, 30);
    public Vector3 ConstructNormalScale = new Vector3(0.7f, 0.7f, 0.7f);
    public Vector3 ConstructFlippedPos = new Vector3(25, 0, 30);
    /// <summary>
    /// The negative x matches the mirrored scale that CityItem.Flip applies.
    /// </summary>
    public Vector3 ConstructFlippedScale = new Vector3(-0.7f, 0.7f, 0.7f);

    [Header("Dialog on Unlock")] public CityCharacters Character = CityCharacters.Invisible;
    public string DialogTag = "";
    
    [Header("Task")]
    public int TaskQtde = 1;
    public int TaskReward = 200;
}
