/*
 * Describes a board token: its TipoToken, sprite name and the flags NaoPodeSelecionar, PodeMorrer
 * and PodeCair. Configure sets these from a token type. The computed properties group types for
 * game logic: IsBombOrTNT covers belt bombs and TNT, and CanCheckCoisasEmBaixo covers plain tokens
 * plus power-ups via IsPowerUp. Configuring a power-up type also marks the current LevelInterface
 * as having a bonus power-up.
 */
using UnityEngine;

[System.Serializable]
public class TokenInfo
{
    /// <summary>
    /// Before Configure runs, the defaults leave NaoPodeSelecionar false and PodeMorrer and
    /// PodeCair true.
    /// </summary>
    public bool NaoPodeSelecionar;
    public bool PodeMorrer = true;
    public bool PodeCair = true;


    public TipoToken TipoToken;
    public string TokenSprite;
    /// <summary>
    /// True only for BeltBomb and BeltTNT.
    /// </summary>
    public bool IsBombOrTNT { get => TipoToken == TipoToken.BeltBomb || TipoToken == TipoToken.BeltTNT ;  }

    /// <summary>
    /// True for a plain Token and for every type that IsPowerUp accepts, including AllOfAKind.
    /// </summary>
    public bool CanCheckCoisasEmBaixo { get => TipoToken == TipoToken.Token || IsPowerUp(); }

    public void Configure(TipoToken _tipo)
    {
        // Configure resets only NaoPodeSelecionar and PodeMorrer. PodeCair keeps its previous
        // value for types that don't set it (Bomb, AllOfAKind, FireCrack, Dynamite and any
        // unlisted type), and an unlisted type also keeps its old TokenSprite.
        NaoPodeSelecionar = false;
        PodeMorrer = true;

        TipoToken = _tipo;
        switch (_tipo)
        {
            case TipoToken.Token:
                PodeCair = true;
                TokenSprite = "";
                break;
            case TipoToken.Brick:
                PodeCair = false;
                TokenSprite = "brick_unbroken";
                break;
            // RollingRock can fall but has PodeMorrer false.
            case TipoToken.RollingRock:
                PodeCair = true;
                PodeMorrer = false;
                TokenSprite = "rolling_rock";
                break;
            // Sign, Cone, Earth and EarthGem have PodeCair false and NaoPodeSelecionar true, but
            // keep PodeMorrer true, unlike the belt and building types below.
            case TipoToken.Sign:
                PodeCair = false;
                NaoPodeSelecionar = true;
                TokenSprite = "sign";
                break;
            case TipoToken.Cone:
                PodeCair = false;
                NaoPodeSelecionar = true;
                TokenSprite = "cone";
                break;
            case TipoToken.SnowFlake:
                PodeCair = true;
                NaoPodeSelecionar = false;
                TokenSprite = "snowflake";
                break;
            case TipoToken.Earth:
                PodeCair = false;
                TokenSprite = "earth1";
                NaoPodeSelecionar = true;
                break;
            case TipoToken.EarthGem:
                PodeCair = false;
                TokenSprite = "earth_gem";
                NaoPodeSelecionar = true;
                break;
            case TipoToken.Bomb:
                TokenSprite = "bomb";
                // These power-up types set TemBonusPowerUp to 1 on the active LevelInterface when
                // one exists. Outside a level, the type is still configured.
                if (LevelInterface.instance) LevelInterface.instance.TemBonusPowerUp = 1f;
                break;
            case TipoToken.AllOfAKind:
                TokenSprite = "all_of_kind";
                PodeMorrer = false;
                if (LevelInterface.instance) LevelInterface.instance.TemBonusPowerUp = 1f;
                break;
            // The belt and building/window types all get NaoPodeSelecionar true with PodeCair and
            // PodeMorrer false.
            case TipoToken.BeltBomb:
                TokenSprite = "beltbomb01";
                PodeCair = false;
                NaoPodeSelecionar = true;
                PodeMorrer = false;
                break;
            case TipoToken.BeltTNT:
                TokenSprite = "tnt0";
                PodeCair = false;
                NaoPodeSelecionar = true;
                PodeMorrer = false;
                break;
            case TipoToken.FireCrack:
                TokenSprite = "vertical_horizontal";
                if (LevelInterface.instance) LevelInterface.instance.TemBonusPowerUp = 1f;
                break;
            case TipoToken.Dynamite:
                TokenSprite = "special_bomb";
                if (LevelInterface.instance) LevelInterface.instance.TemBonusPowerUp = 1f;
                break;
            case TipoToken.building_window:
                TokenSprite = "building_window";
                PodeCair = false;
                NaoPodeSelecionar = true;
                PodeMorrer = false;
                break;
            case TipoToken.broke_window0:
                TokenSprite = "broke_window0";
                PodeCair = false;
                NaoPodeSelecionar = true;
                PodeMorrer = false;
                break;
            case TipoToken.broke_window1:
                TokenSprite = "broke_window1";
                PodeCair = false;
                NaoPodeSelecionar = true;
                PodeMorrer = false;
                break;
            case TipoToken.broke_window2:
                TokenSprite = "broke_window2";
                PodeCair = false;
                NaoPodeSelecionar = true;
                PodeMorrer = false;
                break;
            case TipoToken.building_nowindow:
                TokenSprite = "building_nowindow";
                PodeCair = false;
                NaoPodeSelecionar = true;
                PodeMorrer = false;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// For Spawn powerUps
    /// </summary>
    public bool IsPowerUp()
    {
        // Relies on enum order: every value from BombPowerUp through DynamitePowerUp counts, plus
        // AllOfAKind. Because && binds tighter than ||, AllOfAKind matches regardless of the
        // range. Adding an enum member between those two bounds makes it a power-up.
        return TipoToken >= TipoToken.BombPowerUp && TipoToken <= TipoToken.DynamitePowerUp ||
               TipoToken==TipoToken.AllOfAKind;
    }
}
