// The level editor: the "editor" scene (the level scene's board in editor mode, with its cameras and
// "BoardItems" pool), its tool buttons, token toggles, objective widgets, save and load dialogs and
// log panel, and the slot buttons of the save and load dialogs.
using System;
using System.Linq;
using I2.TextAnimation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void EditorScene(Builder b)
    {
        var board = BoardScene(b);
        board.EditorMode = true;
        var editor = b.Obj("BoardEditor", typeof(BoardEditor)).GetComponent<BoardEditor>();
        board.Editor = editor;
        (editor.btPrior, editor.btNext) = (b.Button(editor.gameObject, "btPrior", editor.PriorLevel).gameObject, b.Button(editor.gameObject, "btNext", editor.NextLevel).gameObject);
        (editor.btSave, editor.btNew) = (b.Button(editor.gameObject, "btSave", editor.Save).gameObject, b.Button(editor.gameObject, "btNew", editor.EditorNew).gameObject);
        // The banners that a save or a load shows and animates.
        TextMeshProUGUI Banner(string name) => b.Child(editor.gameObject, name, typeof(TextMeshProUGUI), typeof(TextAnimation)).GetComponent<TextMeshProUGUI>();
        editor.labelLevelSaved = Banner("labelLevelSaved");
        editor.labelLevelLoaded = Banner("labelLevelLoaded");
        // How many of each available token lie on the board.
        editor.LevelTokens = new BoardEditorLevelTokens();
        for (int i = 1; i <= 5; i++)
            editor.LevelTokens.Labels.Add(b.Child(editor.gameObject, "labelLevelToken" + i, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());

        // One toggle a token, named after its sprite; the panel's button (SetAvailableTokens) reads them.
        editor.AvailableTokens = b.Child(editor.gameObject, "AvailableTokens");
        foreach (var token in Tokens)
            b.Child(editor.AvailableTokens, token, typeof(Toggle)).GetComponent<Toggle>().isOn = true;
        editor.TogglePremium = b.Child(editor.gameObject, "TogglePremium", typeof(Toggle)).GetComponent<Toggle>();
        editor.TogglePremium.onValueChanged.AddPersistentListener(editor.SetPremium);

        // A tool button for each operation, named after it.
        var tools = b.Child(editor.gameObject, "Tools");
        foreach (LevelEditorOperation operation in Enum.GetValues(typeof(LevelEditorOperation)))
            b.Child(tools, operation.ToString(), typeof(BoardEditorButtonOperation)).GetComponent<BoardEditorButtonOperation>().LevelEditorOperation = operation;

        // The objectives panel, opened by its button, with a widget for each kind of objective.
        var objectives = b.Dialog("EditorLevelObjectives", typeof(EditorLevelObjectives));
        b.Buttons(objectives, objectives.GetComponent<EditorLevelObjectives>().Close, null);
        b.Button(editor.gameObject, "btObjectives", () => objectives.SetActive(true));
        objectives.GetComponent<EditorLevelObjectives>().Objectives = Enum.GetValues(typeof(BoardObjectiveType)).Cast<BoardObjectiveType>().Select(type =>
        {
            var widget = b.Child(objectives, type.ToString(), typeof(Image), typeof(EditorBoardObjective)).GetComponent<EditorBoardObjective>();
            widget.ObjectiveType = type;
            widget.label = b.Child(widget.gameObject, "label" + type, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return widget.gameObject;
        }).ToArray();

        editor.formSave = SlotsDialog(b, "formSave", typeof(EditorSaveLevel));
        editor.formLoad = SlotsDialog(b, "formLoad", typeof(EditorLoadLevel));
        var log = b.Dialog("frameLog", typeof(frameLog));
        b.Buttons(log, log.GetComponent<Dialog>().Close, null);
        // The log panel: its loading view, and the values that fade in over it (the records, their
        // averages and the limits); Casual is the difficulty checked at first.
        var frame = log.GetComponent<frameLog>();
        frame.LogLoading = b.Child(log, "LogLoading").GetComponent<RectTransform>();
        frame.labelLoading = b.Child(frame.LogLoading.gameObject, "labelLoading", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        frame.LogValues = b.Child(log, "LogValues", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        foreach (var label in typeof(frameLog).GetFields().Where(f => f.FieldType == typeof(TextMeshProUGUI) && f.GetValue(frame) == null))
            label.SetValue(frame, b.Child(frame.LogValues.gameObject, label.Name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        frame.cbCasual = b.Child(log, "cbCasual", typeof(Toggle)).GetComponent<Toggle>();
        frame.cbCasual.isOn = true;
    }

    // The save or load dialog: its slot buttons go in Buttons, coloured by the three base sprites.
    static Dialog SlotsDialog(Builder b, string name, Type form)
    {
        var dialog = b.Dialog(name, form);
        b.Buttons(dialog, dialog.GetComponent<Dialog>().Close, null);
        foreach (var field in new[] { "base_blue", "base_yellow", "base_black" })
            form.GetField(field).SetValue(dialog.GetComponent(form), new Sprite { name = field });
        return dialog.GetComponent<Dialog>();
    }

    // A slot button of the save or load dialog: its name is the level's number.
    static GameObject SlotPrefab(Builder b, string path)
    {
        var root = b.Obj(path.Substring(path.LastIndexOf('/') + 1), typeof(Image), typeof(Button), typeof(ButtonSaveLoad));
        var slot = root.GetComponent<ButtonSaveLoad>();
        root.GetComponent<Button>().onClick.AddPersistentListener(path.EndsWith("btSaveLevel") ? slot.SaveOk : slot.LoadLevel);
        b.Child(root, "label", typeof(TextMeshProUGUI));
        return root;
    }
}
