/*
 * While enabled, moves every booster token on the board, and all of its children, from the Board
 * layer to the UIGlobal layer. OnDisable moves them back. Y ends up holding the local y of the
 * last child visited, and OnEnable uses it to place the help panel above or below the boosters.
 */
using UnityEngine;

public class HelpBonusPowerUp : MonoBehaviour
{
    public float Y;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnEnable()
    {
        foreach (Token token in Board.board.TokenList)
        {
            // Every token type whose value is at least TipoToken.BombPowerUp counts as a booster, so
            // the enum order decides which tokens get highlighted.
            if ((int)token.Info.TipoToken >= (int)TipoToken.BombPowerUp)
            {
                token.gameObject.layer = LayerMask.NameToLayer("UIGlobal");

                foreach (Transform transform in token.transform.GetComponentsInChildren<Transform>())
                {
                    transform.gameObject.layer = LayerMask.NameToLayer("UIGlobal");
                    // Overwritten for each transform, so only the last one visited across all
                    // booster tokens counts. If there are no boosters, Y keeps its earlier value.
                    Y = transform.localPosition.y;
                }
            }
        }

        // Y below 500 puts the panel at y 220; 500 or more puts it at y −220. For example, Y = 300
        // gives (27, 220).
        GetComponent<RectTransform>().anchoredPosition = (Y < 500) ? new Vector2(27, 220) : new Vector2(27, -220);
    }

    void OnDisable()
    {
        foreach (Token token in Board.board.TokenList)
        {
            if ((int)token.Info.TipoToken >= (int)TipoToken.BombPowerUp)
            {
                token.gameObject.layer = LayerMask.NameToLayer("Board");

                foreach (Transform transform in token.transform.GetComponentsInChildren<Transform>())
                {
                    transform.gameObject.layer = LayerMask.NameToLayer("Board");

                }
            }
        }
    }
}
