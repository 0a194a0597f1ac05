/*
 * The gem frame held by Main; it has no behaviour of its own.
 */
using UnityEngine;

public class frameGems : MonoBehaviour
{
}
