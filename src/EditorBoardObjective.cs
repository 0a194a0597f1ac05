/*
 * Keeps one objective widget in the level editor in step with the board being edited. On every
 * FixedUpdate it picks the BoardObjective that matches ObjectiveType and redraws the count label;
 * token goals also get their icon and scale updated. It then caps or sets the count from the
 * board's Info totals. Plus and Minus are button handlers that change the same Objective, and the
 * next FixedUpdate clamps whatever they produce.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditorBoardObjective : MonoBehaviour 
{
    /// <summary>
    /// Reassigned on every FixedUpdate from ObjectiveType; Plus and Minus act on whatever it holds
    /// at that moment.
    /// </summary>
    public BoardObjective Objective;
    public BoardObjectiveType ObjectiveType;
    public TextMeshProUGUI label;

    void Start()
    {
    
    }
    
    void Update()
    {
    
    }

    private void FixedUpdate()
    {
		// Ice reads Objectives.Bar. SnowFlake has no case here, so Objective keeps its previous
		// value and the label is not redrawn.
		switch (ObjectiveType)
		{
            case BoardObjectiveType.Box:
                Objective = BoardEditor.instance.Board.Objectives.Box;
                label.text = "x " + Objective.Qtde + "";
                break;
            case BoardObjectiveType.RollingRock:
                Objective = BoardEditor.instance.Board.Objectives.RollingRock;
                label.text = "x " +Objective.Qtde+ "";
                break;
            case BoardObjectiveType.Chain:
                Objective = BoardEditor.instance.Board.Objectives.Chain;
                label.text = "x " + Objective.Qtde + "";
                break;
            case BoardObjectiveType.Rock:
                Objective = BoardEditor.instance.Board.Objectives.Rock;
                label.text = "x " + Objective.Qtde + "";
                break;
            case BoardObjectiveType.Smoke:
                Objective = BoardEditor.instance.Board.Objectives.Smoke;
                label.text = "x " + Objective.Qtde + "";
                break;
            case BoardObjectiveType.Ice:
                Objective = BoardEditor.instance.Board.Objectives.Bar;
                label.text = "x " + Objective.Qtde + "";
                break;
            case BoardObjectiveType.GoldNugget:
                Objective = BoardEditor.instance.Board.Objectives.EarthGoldNugget;
                label.text = "x " + Objective.Qtde + "";
                break;
            case BoardObjectiveType.SpecialToken:
                Objective = BoardEditor.instance.Board.Objectives.SpecialToken;
                label.text = "x " + Objective.Qtde + "";
                break;
            case BoardObjectiveType.SpecialToken2:
                Objective = BoardEditor.instance.Board.Objectives.SpecialToken2;
                label.text = "x " + Objective.Qtde + "";
                break;
            // For token goals the label is empty at 0. A scale of 0.3 shows the icon, and
            // Vector3.zero hides it when there is no spriteId.
            case BoardObjectiveType.Token1:
                Objective = BoardEditor.instance.Board.Objectives.Token1;
                label.text = Objective.Qtde > 0 ? "x " +Objective.Qtde : "";
                transform.localScale = Objective.spriteId != "" ? new Vector3(0.3f, 0.3f, 0.3f) : Vector3.zero;
                GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            case BoardObjectiveType.Token2:
                Objective = BoardEditor.instance.Board.Objectives.Token2;
                label.text = Objective.Qtde > 0 ? "x " +Objective.Qtde : "";
                transform.localScale = Objective.spriteId != "" ? new Vector3(0.3f, 0.3f, 0.3f) : Vector3.zero;
                GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            case BoardObjectiveType.Token3:
                Objective = BoardEditor.instance.Board.Objectives.Token3;
                label.text = Objective.Qtde > 0 ? "x " +Objective.Qtde : "";
                transform.localScale = Objective.spriteId != "" ? new Vector3(0.3f, 0.3f, 0.3f) : Vector3.zero;
                GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            case BoardObjectiveType.Token4:
                Objective = BoardEditor.instance.Board.Objectives.Token4;
                label.text = Objective.Qtde > 0 ? "x " +Objective.Qtde : "";
                transform.localScale = Objective.spriteId != "" ? new Vector3(0.3f, 0.3f, 0.3f) : Vector3.zero;
                GetComponent<Image>().sprite = Objective.GetSprite();
                break;
            case BoardObjectiveType.Token5:
                Objective = BoardEditor.instance.Board.Objectives.Token5;
                label.text = Objective.Qtde > 0 ? "x " + Objective.Qtde : "";
                transform.localScale = Objective.spriteId != "" ? new Vector3(0.3f, 0.3f, 0.3f) : Vector3.zero;
                // Only Token5 skips replacing the sprite when there is no spriteId; Token1 to
                // Token4 always assign GetSprite.
                if (Objective.spriteId != "")
                    GetComponent<Image>().sprite = Objective.GetSprite();
                break;
        }

		// Starting from Qtde means types without a case below (Chain, Ice, Token1 to Token5) are
		// never capped.
		int maxQtde = Objective.Qtde;
		switch (ObjectiveType)
		{
			case BoardObjectiveType.Box:
				maxQtde = Board.board.Info.TotalBox;
				break;
			case BoardObjectiveType.RollingRock:
				maxQtde = Board.board.Info.TotalRollingRock;
                // Rolling rocks, gold nuggets and both special tokens are forced to equal the
                // board total, so Plus and Minus changes are overwritten on the next tick. For
                // example, 4 nuggets and 2 big rocks give 6.
                Objective.Qtde = maxQtde;
                break;
			case BoardObjectiveType.Rock:
				maxQtde = Board.board.Info.TotalRock;
				break;
			case BoardObjectiveType.Smoke:
				maxQtde = Board.board.Info.TotalSmoke;
				break;
			case BoardObjectiveType.SnowFlake:
				maxQtde = Board.board.Info.TotalSnowFlake;
				break;
			case BoardObjectiveType.GoldNugget:
				maxQtde = Board.board.Info.TotalEarthGoldNugget + Board.board.Info.TotalBigRock;
                Objective.Qtde = maxQtde;
                break;
			case BoardObjectiveType.SpecialToken:
				maxQtde = Board.board.Info.TotalSpecialToken;
                Objective.Qtde = maxQtde;
                break;
			case BoardObjectiveType.SpecialToken2:
				maxQtde = Board.board.Info.TotalSpecialToken2;
                Objective.Qtde = maxQtde;
                break;
		}

		// Box, Rock, Smoke and SnowFlake are only capped: with TotalBox 5, a count of 8 becomes 5
		// and a count of 3 stays 3.
		if (Objective.Qtde > maxQtde)
		{
			Objective.Qtde = maxQtde;
        }
    }

    public void Plus() {
        // Alt is checked before Shift, so holding both adds 100. There is no upper cap here.
        Objective.Qtde += Input.GetKey(KeyCode.LeftAlt) ? 100 : Input.GetKey(KeyCode.LeftShift) ? 10 : 1;
    }
    public void Minus() 
    {
        Objective.Qtde -= Input.GetKey(KeyCode.LeftAlt) ? 100 : Input.GetKey(KeyCode.LeftShift) ? 10 : 1;
        // The count never drops below zero.
        if (Objective.Qtde < 0) Objective.Qtde = 0;
    }
}
