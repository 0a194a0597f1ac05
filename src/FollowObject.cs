/*
 * Keeps this object on top of Follow every frame, mapping board positions to interface positions
 * when IsOnLevel. OnDisable clears the target, so a reused instance follows nothing until one is
 * assigned.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public GameObject Follow;
    public bool IsOnLevel;

    private void Update()
    {
        if(!Follow)
        {
            return;
        }

        transform.position = IsOnLevel ? Board.board.BoardToInterfacePos(Follow.transform.position) : Follow.transform.position;
    }

    private void OnDisable()
    {
        Follow = null;
    }
}
