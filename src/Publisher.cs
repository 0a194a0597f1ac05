/*
 * The store or site a build is made for: the desktop site publishers, the desktop stores and the
 * mobile stores, in the order of the lists in PublisherAndLanguageExternsions.
 */
public enum Publisher
{
    MelbeRo,
    BigFish,
    GameHouse,
    SAD,
    IWIN,
    Alawar,
    Immanitas,
    Wildtangent,
    Intenium,
    MacAppStore,
    WindowsStore,
    GoogleAndroidFree,
    GoogleAndroidFull,
    AmazonAndroidFree,
    AmazonAndroidFull,
    iOSFree,
    iOSFull
}
