/*
 * The level editor's token counts: BoardEditor calls Update every frame, and each label shows one
 * of the level's available tokens with how many of them lie on visible tabs.
 */
using System;
using System.Collections.Generic;
using TMPro;

[Serializable]
public class BoardEditorLevelTokens
{
    public List<TextMeshProUGUI> Labels = new List<TextMeshProUGUI>();

    public void Update()
    {
        // Until a level is made or loaded there is no board to count.
        if (Board.board.Tabs == null)
        {
            return;
        }
        List<string> tokens = Board.board.Info.AvailableTokens;
        for (int i = 0; i < Labels.Count; i++)
        {
            if (i >= tokens.Count)
            {
                Labels[i].text = "";
                continue;
            }

            int total = 0;
            foreach (BoardTab tab in Board.board.Tabs)
            {
                if (tab.Visible && tab.Token != null && tab.Token.Info.TokenSprite == tokens[i])
                {
                    total++;
                }
            }
            Labels[i].text = $"{tokens[i]}: {total}";
        }
    }
}
