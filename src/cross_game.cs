/*
 * Data for promoted games as read from the games list JSON, with a link and a free flag for each
 * publishing platform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class cross_game_platform
{
    public Publisher GamePlatform = Publisher.GoogleAndroidFree;
    public string Link = "http://www.garritix.com";
    public bool Free = true;
}

[Serializable]
public class cross_game
{
    public string AvatarImageName;
    public string BannerImageName;
    public int DiscountPorcentage;
    public List<cross_game_platform> Platforms = new List<cross_game_platform>();
    public string DefaultLink = "http://www.garritix.com";
    public string Name;
    public bool New;

    /// <summary>
    /// Starts with one platform entry holding the field defaults.
    /// </summary>
    public cross_game(string _name, string _avatarimagename, bool _new, int _discountporcentage)
    {
        Name = _name;
        AvatarImageName = _avatarimagename;
        New = _new;
        DiscountPorcentage = _discountporcentage;

        Platforms.Add(new cross_game_platform());
    }

    /// <summary>
    /// True if any platform entry matches, whatever its link.
    /// </summary>
    public bool HavePlatform(Publisher _platform)
    {
        foreach (var g in Platforms)
        {
            if (g.GamePlatform == _platform)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the link of the first platform matching the configured publisher, else DefaultLink.
    /// </summary>
    public string GetLink()
    {
        foreach (var g in Platforms)
        {
            if (g.GamePlatform == Main.main.Config.Publisher)
            {
                return g.Link;
            }
        }

        return DefaultLink;
    }

    /// <summary>
    /// Same lookup as GetLink; a game with no matching platform counts as free.
    /// </summary>
    public bool IsFree()
    {
        foreach (var g in Platforms)
        {
            if (g.GamePlatform == Main.main.Config.Publisher)
            {
                return g.Free;
            }
        }

        return true;
    }
}

[Serializable]
public class cross_games
{
    public List<cross_game> Games = new List<cross_game>();

    public void Add(cross_game _game)
    {
        Games.Add(_game);
    }
}
