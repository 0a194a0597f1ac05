// The cross-promotion scene (J42) and its Avatar prefab: the screen's three scripts with their
// addresses, the strip the avatars go in, and the avatar's title and discount badge.
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    static void CrossPromotionScene(Builder b)
    {
        var root = b.Obj("crosspromotion", typeof(crosspromotion), typeof(crosspromotion_games));
        var screen = root.GetComponent<crosspromotion>();
        screen.Email = "contact@studio.example";
        screen.FacebookURL = "https://www.facebook.com/examplestudiogames/";
        screen.TwitterURL = "https://twitter.com/examplestudiogames";
        // The strip that Left and Right move holds the avatars' area.
        screen.Content = b.Child(root, "Content").GetComponent<RectTransform>();
        var games = root.GetComponent<crosspromotion_games>();
        games.GamesArea = b.Child(screen.Content.gameObject, "GamesArea").transform;
        // More Info, like Play Free, opens the game's page; Play Now, on this game, goes back to it.
        games.btPlayFree = b.Button(root, "btPlayFree", games.PlayItFree).GetComponent<RectTransform>();
        games.btMoreInfo = b.Button(root, "btMoreInfo", games.PlayItFree).GetComponent<RectTransform>();
        games.btPlayNow = b.Button(root, "btPlayNow", screen.Close).GetComponent<RectTransform>();
        b.Button(root, "btClose", screen.Close);
    }

    // OffPorcentage's parent is the badge that Configure hides when there is no discount.
    static GameObject AvatarPrefab(Builder b)
    {
        var root = b.Obj("Avatar", typeof(crosspromotion_avatar));
        var avatar = root.GetComponent<crosspromotion_avatar>();
        avatar.LabelTitle = b.Child(root, "LabelTitle", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        avatar.OffPorcentage = b.Child(b.Child(root, "Discount"), "OffPorcentage", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        return root;
    }
}
