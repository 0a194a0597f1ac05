/*
 * Builds the goal widgets for the current level and keeps them in a list reached through a static
 * instance, which lives from Awake until the component is disabled. UpdateObjectives reads each
 * goal counter of Board.board.Objectives. For each one with Qtde above zero, AddObjective creates
 * a LevelObjective in the panel plus a matching LevelStartObjective on the level-start screen.
 * GetSpecialObjective later finds the widget bound to a given goal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelObjectives : MonoBehaviour
{

    public static LevelObjectives instance;
    public List<LevelObjective> Objectives = new List<LevelObjective>();
    public RectTransform   ObjectivesLevelStart;
    public GameObject      ObjectivesPanel;
    private void Awake()
    {
        instance = this;
    }

    public void OnDisable()
    {
        instance = null;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void UpdateObjectives()
    {
        // Widgets are added in this fixed order, which sets their order in both panels. Each call
        // creates new widgets without checking Objectives for ones already present.
        if (Board.board.Objectives.Token1.Qtde > 0)
            AddObjective(Board.board.Objectives.Token1.spriteId, Board.board.Objectives.Token1);
        if (Board.board.Objectives.Token2.Qtde > 0)
            AddObjective(Board.board.Objectives.Token2.spriteId, Board.board.Objectives.Token2);
        if (Board.board.Objectives.Token3.Qtde > 0)
            AddObjective(Board.board.Objectives.Token3.spriteId, Board.board.Objectives.Token3);
        if (Board.board.Objectives.Token4.Qtde > 0)
            AddObjective(Board.board.Objectives.Token4.spriteId, Board.board.Objectives.Token4);
        if (Board.board.Objectives.Token5.Qtde > 0)
            AddObjective(Board.board.Objectives.Token5.spriteId, Board.board.Objectives.Token5);
        // Special token goals pass fixed sprite ids here; LevelObjective.Set also picks those same
        // names for them.
        if (Board.board.Objectives.SpecialToken.Qtde > 0)
            AddObjective("token_special_1", Board.board.Objectives.SpecialToken);
        
        if (Board.board.Objectives.SpecialToken2.Qtde > 0)
            AddObjective("token_special_2", Board.board.Objectives.SpecialToken2);
        if (Board.board.Objectives.Box.Qtde > 0)
            AddObjective("box", Board.board.Objectives.Box);
        if (Board.board.Objectives.RollingRock.Qtde > 0)
            AddObjective("rolling_rock", Board.board.Objectives.RollingRock);
        if (Board.board.Objectives.Rock.Qtde > 0)
            AddObjective("rock_01", Board.board.Objectives.Rock);
        if (Board.board.Objectives.Chain.Qtde > 0)
            AddObjective("chain", Board.board.Objectives.Chain);
        if (Board.board.Objectives.Bar.Qtde > 0)
            AddObjective("ice_01", Board.board.Objectives.Bar);
        if (Board.board.Objectives.EarthGoldNugget.Qtde > 0)
            AddObjective("gold_nugget_big", Board.board.Objectives.EarthGoldNugget);

    }

    private void AddObjective(string spriteId, BoardObjective objective)
    {
        var prefabgo = (GameObject) Instantiate(Resources.Load("Prefabs/LevelObjective"));
        prefabgo.transform.SetParent(transform);
        var levelObjective = prefabgo.GetComponent<LevelObjective>();
        // Set must run before the level-start copy is made, because SetObjective copies the sprite
        // that Set assigns.
        levelObjective.Set(spriteId, objective);
        prefabgo.transform.SetParent(ObjectivesPanel.transform);
        
        Objectives.Add(prefabgo.GetComponent<LevelObjective>());

        var startPrefabgo = (GameObject) Instantiate(Resources.Load("Prefabs/LevelStartObjective"));
        startPrefabgo.transform.SetParent(ObjectivesLevelStart.transform);
        startPrefabgo.GetComponent<LevelStartObjective>().SetObjective(prefabgo.GetComponent<LevelObjective>());
        // Spacing is recomputed on every add from the current child count: 24 after the first
        // goal, 77 after the second, and back to 24 from the third on. Only a final count of
        // exactly two keeps the wide gap.
        ObjectivesLevelStart.GetComponent<GridLayoutGroup>().spacing = ObjectivesLevelStart.transform.childCount == 2
            ? new Vector2(77f, 0)
            : new Vector2(24, 0);
    }

    /// <summary>
    /// Matches by reference against each widget's Objective and returns null when no widget was
    /// built for that goal, such as one with Qtde zero.
    /// </summary>
    public LevelObjective GetSpecialObjective(BoardObjective _qual)
    {
        for ( var a = 0; a < Objectives.Count; a++)
        {
            var prefab = Objectives[a];
            if (prefab.Objective == _qual)
            {
                return prefab;
            }
        }

        return null;
    }
}
