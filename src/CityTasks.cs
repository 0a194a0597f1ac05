/*
 * Fills the task dialog with one card for each unclaimed task in the save data. A card is added
 * only when no child, inactive ones included, already carries that task number. The empty-list
 * notice is shown when there are no unclaimed tasks, and closing the dialog refreshes the task
 * button.
 */
using System.Linq;
using UnityEngine;

public class CityTasks : MonoBehaviour
{
    public GameObject CityTaskPrefab;
    public RectTransform TasksGroup;
    public RectTransform NoTasks;

    private void OnEnable()
    {
        UpdateTasks();
    }

    private void OnDisable()
    {
        CityTaskButton.UpdateStatus();
    }

    public void UpdateTasks()
    {
        int count = 0;
        foreach (var task in Main.main.player.SaveData.Tasks.Where(w => !w.Claimed))
        {
            count++;
            if (GetComponentsInChildren<CityTask>(true).Count(t => t.PlayerTask.Number == task.Number) <= 0)
                Instantiate(CityTaskPrefab, TasksGroup.transform).GetComponent<CityTask>().SetTask(task);
        }

        NoTasks.gameObject.SetActive(count == 0);
    }

    public void Show()
    {
        Dialogs.ShowDialog(transform.gameObject);
    }
}
