/*
 * Moves one car sprite at random between road cells of the city grid and reacts when it meets
 * other cars. Each enabled car sits in a shared static list, and a coroutine scans that list every
 * half second. It drops this car's route when another moving car runs into it, and fades this car
 * out when another moving car shares its tile and direction. Update asks MoveNext for a new random
 * destination whenever the MovePathGrid on the same object stops animating. It also places the
 * sprite at the path position plus a per-direction offset.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class MovePathGridItem : MonoBehaviour
{
    /// <summary>
    /// Every enabled car, kept by OnEnable and OnDisable; CheckOverlap compares this car against
    /// each entry.
    /// </summary>
    public static List<MovePathGridItem> MovePathGridItemList = new List<MovePathGridItem>();

    public MovePathGrid MovePathGrid;
    public SpriteRenderer SpriteRenderer;
    public Sprite Sprite1;
    public Sprite Sprite2;
    public Vector3 OffSetDown;
    public Vector3 OffSetLeft;
    public Vector3 OffSetRight;
    public Vector3 OffSetUp;

    public Vector3 CurrentOfset = Vector3.zero;

    /// <summary>
    /// Direction from the previous Update, used to detect a turn so the offset tween starts only
    /// once per turn.
    /// </summary>
    public MoveDirection LastMoveDirection;


    private void OnEnable()
    {
        MovePathGridItemList.Add(this);
    }

    private void OnDisable()
    {
        MovePathGridItemList.Remove(this);
    }

    private void Awake()
    {
        // Replaces any MovePathGrid assigned in the inspector with the one on this GameObject.
        MovePathGrid = GetComponent<MovePathGrid>();
    }

    void Start()
    {
        StartCoroutine(CheckOverlap());

        // On a fresh car this also picks the spawn tile, before the first Update positions the
        // sprite.
        MoveNext();

        SpriteRenderer.color = new Color(1, 1, 1, 0);
        SpriteRenderer.DOFade(1, 0.5f);
    }

    public IEnumerator CheckOverlap()
    {
        while (true)
        {
            foreach (var movePathGridItem in MovePathGridItemList)
            {
                if (movePathGridItem == this)
                    continue;

                // Cars standing still are ignored; only a moving car can cancel this route or
                // remove this car.
                if (!movePathGridItem.MovePathGrid.AnimatingMove)
                    continue;

                if (movePathGridItem != this)
                {
                    // Because && binds tighter than ||, the direction match applies only to the
                    // second comparison: the route is dropped whenever the other car heads into
                    // this car's tile, or sits on this car's next tile moving the same way.
                    if (movePathGridItem.MovePathGrid.CTileNext &&
                        movePathGridItem.MovePathGrid.CTileNow &&
                        MovePathGrid.CTileNow &&
                        MovePathGrid.CTileNext)
                    {
                        // Cancelar movimiento se vienen de frente
                        if (movePathGridItem.MovePathGrid.CTileNext ==
                            MovePathGrid.CTileNow ||
                            movePathGridItem.MovePathGrid.CTileNow == MovePathGrid.CTileNext &&
                            movePathGridItem.MovePathGrid.Direction == MovePathGrid.Direction)
                        {
                            MovePathGrid.CancelMovements();
                            MoveNext();
                        }
                    }

                    // This car fades out over 0.5 s, is destroyed, and then CityGrid.SpawnCar is
                    // called; the scan stops there, so one car spawns one replacement.
                    if (movePathGridItem.MovePathGrid.CTileNow == MovePathGrid.CTileNow &&
                        movePathGridItem.MovePathGrid.Direction == MovePathGrid.Direction)
                    {
                        SpriteRenderer.DOFade(0.0f, 0.5f).OnComplete(() =>
                        {
                            Destroy(gameObject);
                            CityInterface.instance.CityGrid.SpawnCar();
                        });
                        yield break;
                    }
                }
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    private void Update()
    {
        if (!MovePathGrid.AnimatingMove) MoveNext();

        if (MovePathGrid.Direction != LastMoveDirection)
        {
            switch (MovePathGrid.Direction)
            {
                case MoveDirection.Up:
                    // The 0.01 s tween makes the offset reach the new direction's value almost at
                    // once.
                    DOTween.To(() => { return CurrentOfset; }, x => { CurrentOfset = x; }, OffSetUp, 0.01f);
                    break;
                case MoveDirection.Down:
                    DOTween.To(() => { return CurrentOfset; }, x => { CurrentOfset = x; }, OffSetDown, 0.01f);
                    break;
                case MoveDirection.Left:
                    DOTween.To(() => { return CurrentOfset; }, x => { CurrentOfset = x; }, OffSetLeft, 0.01f);
                    break;
                case MoveDirection.Right:
                    DOTween.To(() => { return CurrentOfset; }, x => { CurrentOfset = x; }, OffSetRight, 0.01f);
                    break;
                default:
                    break;
            }
        }

        // Up and Right use Sprite1, Down and Left use Sprite2; flipX mirrors Down and Right.
        switch (MovePathGrid.Direction)
        {
            case MoveDirection.Up:
                SpriteRenderer.sprite = Sprite1;
                SpriteRenderer.flipX = false;

                transform.position = MovePathGrid.Position + CurrentOfset;

                break;

            case MoveDirection.Down:
                SpriteRenderer.sprite = Sprite2;
                SpriteRenderer.flipX = true;

                transform.position = MovePathGrid.Position + CurrentOfset;

                break;

            case MoveDirection.Left:
                SpriteRenderer.sprite = Sprite2;
                SpriteRenderer.flipX = false;

                transform.position = MovePathGrid.Position + CurrentOfset;

                break;

            case MoveDirection.Right:
                SpriteRenderer.sprite = Sprite1;
                SpriteRenderer.flipX = true;

                transform.position = MovePathGrid.Position + CurrentOfset;

                break;
        }

        LastMoveDirection = MovePathGrid.Direction;
    }

    public void MoveNext()
    {
        // Shuffling the road cells makes index 0 a random road.
        var gridCells = CityInterface.instance.CityGrid.GridCells.Cast<CityGridCell>()
            .Where(cityGridCell => cityGridCell.IsRoad).ToList();

        GameUtils.Shuffle(gridCells);
        var tries = 100;

        // A LastValidGridTile of zero marks a car not yet placed; it goes on the first shuffled
        // road, which then leaves the candidate list.
        if (gridCells.Count > 0 && MovePathGrid.LastValidGridTile == Vector2.zero)
        {
            transform.position = gridCells[0].transform.position;

            MovePathGrid.LastValidGridTile = gridCells[0].GridPosition;
            MovePathGrid.LastValidPosition = gridCells[0].transform.position;

            gridCells.RemoveAt(0);
        }

        // With five or fewer candidates the car is removed; e.g. a city of 6 road cells leaves 5
        // after placement.
        if (gridCells.Count <= 5)
        {
            Destroy(gameObject);
            return;
        }

        // Tries candidates in order until MoveTo accepts one, stopping after 100 rejections or an
        // empty list.
        while (tries > 0 && gridCells.Count > 0)
        {
            if (MovePathGrid.MoveTo(gridCells[0].GridPosition, false)) break;

            gridCells.RemoveAt(0);
            tries--;
        }

        if (tries <= 0 || gridCells.Count <= 0)
        {
            Destroy(gameObject);
        }
    }
}
