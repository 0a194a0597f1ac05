/*
 * Dialog that holds the objective widgets. Each time it is enabled, it asks the board editor, if
 * one exists, to refresh the objectives; Close closes it through Dialogs.
 */
using UnityEngine;

public class EditorLevelObjectives : MonoBehaviour
{
    public GameObject[] Objectives;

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
        if (BoardEditor.instance)
            BoardEditor.instance.UpdateBoardObjectives();
    }

    public void Close()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }
}
