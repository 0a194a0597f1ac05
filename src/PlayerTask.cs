/*
 * Tracks a player task made of item goals. Each item counts up toward its Qtde, and the task
 * becomes Completed once every item is complete, at which point the city task button is refreshed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerTaskItem
{
    public string Itemname;
    public int Qtde = 1;
    public int QtdeCompleted = 0;
    public bool Completed = false;

    public void Add(int qtde = 1)
    {
        QtdeCompleted += qtde;
        // Overshoot is kept: with Qtde 3 and QtdeCompleted 2, Add(2) gives 4 and sets Completed.
        // Nothing here ever clears Completed.
        if (QtdeCompleted >= Qtde)
        {
            Completed = true;
        }
    }
}

[Serializable]
public class PlayerTask
{
    public int Number;
    public List<PlayerTaskItem> TaskItems;
    public int CoinReward;
    public int GemReward;
    public bool Completed;
    public bool Claimed;

    public bool CheckTask(string itemName, int qtde = 1)
    {
        // Only the first incomplete item with a matching name receives the progress, so one call
        // never advances two items.
        foreach (PlayerTaskItem taskItem in TaskItems)
        {
            if (taskItem.Itemname==itemName && !taskItem.Completed)
            {
                taskItem.Add(qtde);
                UpdateCompleted();
                return true;
            }
        }

        return false;
    }

    public void UpdateCompleted()
    {
        foreach (PlayerTaskItem taskItem in TaskItems)
        {
            if (!taskItem.Completed)
            {
                Completed = false;
                return;//Ainda tem algum incompleto
            }
        }
        // An empty TaskItems list also reaches this point, so a task with no items counts as
        // completed.
        Completed = true;
        CityTaskButton.UpdateStatus();
    }

}
