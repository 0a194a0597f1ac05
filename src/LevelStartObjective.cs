/*
 * Level-start screen entry for one goal, showing the goal's sprite and its full Qtde copied from
 * its LevelObjective.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelStartObjective : MonoBehaviour
{
    [Header("Editor")]
    public TextMeshProUGUI labelQtde;
    public Image ImageObjective;
    [Header("Runtime")]
    public LevelObjective      LevelObjective;
    

    void Start()
    {
    }

    private void OnEnable()
    {
        
    }

    /// <summary>
    /// Shows the total Qtde, not the remaining count; call it after LevelObjective.Set.
    /// </summary>
    public void SetObjective(LevelObjective _levelObjective)
    {
        LevelObjective = _levelObjective;
        labelQtde.text = "x" + LevelObjective.Objective.Qtde;
        ImageObjective.sprite = LevelObjective.ObjectiveSprite.sprite;
    }
}
