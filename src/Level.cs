/*
 * Drives one played level. Start loads the saved level onto the board and starts its game and
 * objectives, Update handles cheat keys, and LevelCompleted leaves for the editor or the city.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Level : MonoBehaviour
{
    public GameObject btBackToEditor;
    public LevelInfo CurrentLevelInfo;
    
    void Start()
    {
        btBackToEditor.SetActive(BoardEditor.Running);
        // Loading comes first, so StartBoard, StartGame and the objectives work on this level's
        // data before the objectives UI refreshes.
        BoardSaveLoad.Load(Main.main.player.SaveData.Level);

        Board.board.BoardCamera.enabled = false;

        Board.board.StartBoard();
        Board.board.StartGame();
        Board.board.Objectives.Start();

        LevelObjectives.instance.UpdateObjectives();
        
        CurrentLevelInfo = Main.main.player.SaveData.LevelInfo(Main.main.player.SaveData.Level);
        CurrentLevelInfo.SetPlayed();
    }

    public void OnDisable()
    {
        // Kills every active DOTween tween, not only this scene's tweens, whenever the level
        // object is disabled.
        DOTween.KillAll();
    }

    private void Update()
    {
        // Cheats
        if (Main.main.IsCheatEnabled)
        {
            if (Input.GetKeyDown("n"))
            {
                Board.board.Skip();
            }
            if (Input.GetKeyDown("r"))
            {
                SceneManager.LoadScene("level");
            }

            if (Input.GetKeyDown("d"))
            {
                btBackToEditor.SetActive(!btBackToEditor.activeSelf);
                // The d cheat keeps the build label in step with the back-to-editor button.
                Main.main.BuildVersion.gameObject.SetActive(btBackToEditor.activeSelf);
            }
        }
    }

    public void LevelCompleted()
    {
        // Test runs from the board editor go back to the editor without saving; normal play saves
        // first and then loads the city.
        if (BoardEditor.Running)
        {
            LoadingScreen.LoadLevel("editor");
        }
        else
        {
            Main.main.Save();
            LoadingScreen.LoadLevel("city");
        }
    }
}
