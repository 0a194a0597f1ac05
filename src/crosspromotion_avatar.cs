/*
 * Shows one promoted game in the cross-promotion list: name, discount badge, new-game tag, icon
 * and banner. Configure must be called after Game is set; it fills the labels and starts two
 * coroutines that read the images from the crosspromotion_games folder. The banner coroutine also
 * pops the avatar into view with a staggered delay. If nothing is selected yet, it makes this game
 * the shown banner.
 */
using System.Collections;
using System.IO;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class crosspromotion_avatar : MonoBehaviour
{
    public cross_game Game;

    public Image GameImage;

    public Sprite BannerSprite;

    public TextMeshProUGUI LabelTitle;

    public RectTransform NewGame;

    public TextMeshProUGUI OffPorcentage;
    /// <summary>
    /// Shared by all avatars and raised by 0.3 after each banner, so pop-ins follow one another at
    /// 0.3 s, 0.6 s, 0.9 s and so on; each new list starts again at 0.3 s.
    /// </summary>
    public static float Delay = 0.3f;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Configure()
    {
        LabelTitle.text = Game.Name;

        // The translated text serves as the format, with the discount as its value.
        OffPorcentage.SetText(LocalizationManager.GetTranslation("discountporcentage"), Game.DiscountPorcentage);

        // The badge's parent is hidden when the discount is 0 or less.
        OffPorcentage.transform.parent.gameObject.SetActive(Game.DiscountPorcentage > 0);

        NewGame.gameObject.SetActive(Game.New);

        StartCoroutine(LoadSprite());

        StartCoroutine(LoadBanner());
    }

    protected IEnumerator LoadSprite()
    {
        string spritePath;

        if (crosspromotion_games.instance.IsRunningOnMobile &&
            crosspromotion_games.instance.CrossFromGameNotInternet)
        {
            spritePath = Path.Combine(crosspromotion_games.instance.Folder, "iconsbanners/") + Game.AvatarImageName +
                         ".png";
        }
        else
        {
            spritePath = GetFilePrefix() + Path.Combine(crosspromotion_games.instance.Folder, "iconsbanners/") +
                         Game.AvatarImageName + ".png";
        }

        Debug.Log("Loading Icon from - " + spritePath);

        using WWW localFile = new WWW(spritePath);
        yield return localFile;
        Texture texture = localFile.texture;

        if (texture != null)
        {
            // Pivot Vector2.zero puts the sprite's origin at its bottom-left corner.
            var sprite = Sprite.Create(texture as Texture2D, new Rect(0, 0, texture.width, texture.height),
                Vector2.zero);
            GameImage.sprite = sprite;
        }
    }

    string GetFilePrefix()
    {
        return "file:///";
    }

    protected IEnumerator LoadBanner()
    {
        Debug.Log("LoadBanner - " + Game.Name + " OnMobile = " +
                  crosspromotion_games.instance.IsRunningOnMobile);
        string imagepath;

        if (crosspromotion_games.instance.IsRunningOnMobile &&
            crosspromotion_games.instance.CrossFromGameNotInternet)
        {
            imagepath = Path.Combine(crosspromotion_games.instance.Folder, "iconsbanners/") + Game.BannerImageName +
                        ".png";
        }
        else
        {
            imagepath = GetFilePrefix() + Path.Combine(crosspromotion_games.instance.Folder, "iconsbanners/") +
                        Game.BannerImageName + ".png";
        }

        // Hidden at scale 0 until the banner loads; without a texture it stays hidden.
        transform.localScale = Vector3.zero;

        using WWW localFile = new WWW(imagepath);
        yield return localFile;
        Texture texture = localFile.texture;

        if (texture)
        {
            Sprite sprite = Sprite.Create(texture as Texture2D,
                new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            BannerSprite = sprite;

            // Waits one physics step before starting the pop-in tween.
            yield return new WaitForFixedUpdate();

            transform.DOScale(Vector3.one, 0.3f).SetDelay(Delay).SetEase(Ease.OutBack);
            Delay += 0.3f;

            // The first avatar whose banner loads becomes the selected one and supplies the large
            // banner.
            if (crosspromotion_games.instance.CurrentAvatar == null)
            {
                Debug.Log("Fade In Banner - " + Game.Name);
                
                OpenGameLink();
                
                crosspromotion_games.instance.Banner.sprite = BannerSprite;
                crosspromotion_games.instance.FadeInBanner();
            }
        }
    }

    public Texture2D LoadPng(string filePath)
    {
        Texture2D tex = null;
        // Returns null when the file does not exist.
        if (File.Exists(filePath))
        {
            Debug.Log("Load PNG from Disk : " + filePath);
            var fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        }

        return tex;
    }

    public void OpenGameLink()
    {
        // Selects this avatar by its index in the Avatars list and refreshes the banner display.
        crosspromotion_games.instance.CurrentAvatarPos = crosspromotion_games.instance.Avatars.IndexOf(this);
        crosspromotion_games.instance.ShowAvatarsBanner();
    }
}
