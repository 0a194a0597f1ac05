/*
 * Plain data holders: each speak pairs a humor with a tag, grouped under a named dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class CharDialogSpeak {
    public CharHumor Humor;
    public string Tag;
}

public class CharDialog {
    public string DialogName;
    public List<CharDialogSpeak> Dialogs;
}
