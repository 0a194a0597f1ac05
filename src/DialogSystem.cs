/*
 * MonoBehaviour with empty Start and Update hooks, so it has no behavior.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class DialogSystem : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
