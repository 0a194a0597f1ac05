/*
 * Shows one error dialog with its message set just before it opens; Awake publishes the last
 * awakened form as the static instance.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class formError : MonoBehaviour {

    public static formError instance;
    public TextMeshProUGUI message;

    void Awake()
    {
        instance = this;
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Show(string text)
    {
        this.message.text = text;
        Dialogs.ShowDialog(GetComponent<Dialog>());
    }

    public void CloseError()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }



}
