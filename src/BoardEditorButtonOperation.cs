/*
 * Forwards a click on this UI element to the shared board editor, which switches to the operation
 * set in LevelEditorOperation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BoardEditorButtonOperation : MonoBehaviour, IPointerClickHandler
{
    public LevelEditorOperation LevelEditorOperation;

    public void OnPointerClick(PointerEventData eventData)
    {
        BoardEditor.instance.SetEditorOperation(LevelEditorOperation);
    }
}
