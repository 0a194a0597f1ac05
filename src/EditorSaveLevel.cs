/*
 * Each time the save dialog is enabled, it fills with 150 slot buttons, coloured by whether the
 * slot is the current level, already has a file, or is empty.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EditorSaveLevel : MonoBehaviour
{
    public RectTransform Buttons;
    public RectTransform ButtonsExpert;
    public Sprite base_blue;
    public Sprite base_yellow;
    public Sprite base_black;
    public TextMeshProUGUI labelTitle;

    private void OnEnable()
    {
        labelTitle.text = BoardEditor.instance.Premium ? "Save Level (PREMIUM)" : "Save Level (FREE TO PLAY)";

        foreach (Button b in Buttons.GetComponentsInChildren<Button>())
        {
            if(b.name != "Buttons")
                Object.Destroy(b.gameObject);
        }

		string saveFolderPath = Path.Combine(Main.main.SaveFolder, BoardEditor.instance.Premium ?"levels/" : "levelsftp/");
		if (!Directory.Exists(saveFolderPath))
        {
            Directory.CreateDirectory(saveFolderPath);
        }

        // Slots are fixed at 1 to 150; higher levels are never offered here.
        for (int i = 1; i <= 150; i++)
		{
			GameObject btSave = (GameObject)Object.Instantiate(Resources.Load("Prefabs/btSaveLevel"));
			btSave.transform.SetParent(Buttons.transform);
			btSave.GetComponent<RectTransform>().localScale = Vector3.one;

			// Builds the padded path without an extension, for example .../007 for slot 7, so that
			// both extensions can be checked.
			string levelFile = saveFolderPath + (i < 10 ? "00" : i < 100 ? "0" : "") + i;
			// Yellow marks the current level and takes priority. Blue means a .bytes or .txt file
			// exists. Black means the slot is empty.
			if (Board.board.Info.Level == i)
				btSave.GetComponent<Image>().sprite = base_yellow;
			else if (File.Exists(levelFile + ".bytes") || File.Exists(levelFile + ".txt"))
				btSave.GetComponent<Image>().sprite = base_blue;
			else
				btSave.GetComponent<Image>().sprite = base_black;

			// The name is unpadded, for example 7, and ButtonSaveLoad.SaveOk parses it as the
			// level number.
			btSave.name = i.ToString();
			btSave.GetComponentInChildren<TextMeshProUGUI>().text = i.ToString();
			btSave.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		}
    }


}
