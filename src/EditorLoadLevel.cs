/*
 * Each time the load dialog is enabled, it fills with one button per .bytes file in the current
 * free or premium save folder.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EditorLoadLevel : MonoBehaviour
{
    public RectTransform Buttons;
    public Sprite base_blue;
    public Sprite base_yellow;
    public Sprite base_black;
    public TextMeshProUGUI labelTitle;

    private void OnEnable()
    {
        labelTitle.text = BoardEditor.instance.Premium ? "Load Level (PREMIUM)" : "Load Level (FREE TO PLAY)";

		// Old buttons are destroyed first so that reopening the dialog does not stack them; the
		// container itself is skipped.
		foreach (Button b in Buttons.GetComponentsInChildren<Button>())
        {
            if(b.name != "Buttons")
                Object.Destroy(b.gameObject);
        }

		// The folder is created when missing so that GetFiles has a directory to read.
		string saveFolderPath = Path.Combine(Main.main.SaveFolder, BoardEditor.instance.Premium ?"levels/" : "levelsftp/");
		if (!Directory.Exists(saveFolderPath))
        {
            Directory.CreateDirectory(saveFolderPath);
        }

		Debug.Log(saveFolderPath);

		DirectoryInfo dir = new DirectoryInfo(saveFolderPath);
		// Only .bytes files are listed, so .txt files that Load can still read get no button.
		FileInfo[] info = dir.GetFiles("*.bytes");
		foreach (FileInfo f in info)
		{
			string fileName = Path.GetFileNameWithoutExtension(f.Name);
			GameObject btLoad = (GameObject)Object.Instantiate(Resources.Load("Prefabs/btLoadLevel"));
			btLoad.transform.SetParent(Buttons.transform);
			btLoad.GetComponent<RectTransform>().localScale = Vector3.one;
			btLoad.GetComponent<Image>().sprite = base_blue;
            // Comparing both values as integer strings lets 007 match level 7. A file name that is
            // not a number throws here.
            if (Board.board.Info.Level.ToString() == int.Parse(fileName).ToString())
                btLoad.GetComponent<Image>().sprite = base_yellow;
            // The name keeps its padding, for example 007, and ButtonSaveLoad.LoadLevel parses it
            // back to 7.
            btLoad.name = fileName;
            btLoad.GetComponentInChildren<TextMeshProUGUI>().text = fileName;
            btLoad.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
    }


}
