/*
 * Main menu form whose only behaviour opens the options dialog through Dialogs.ShowDialog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class formMenu : MonoBehaviour {
	// Use this for initialization
	void Start () {

	}
	
    void Options()
    {
        Dialogs.ShowDialog(Main.main.formOptions);
    }

	// Update is called once per frame
	void Update () {
		
	}
}
