/*
 * Controls a placed building on the city grid. A status field (on board, selected, moving, buying)
 * drives everything else, and its setter lifts or drops the sprite with a tween and a sound
 * whenever the item enters or leaves Moving. Dragging is handled by the attached GridSnap:
 * StartDrag frees the occupied cells, and EndDrag either commits the new footprint or returns to
 * the cell recorded before the move. Flipping rebuilds the footprint by releasing its cells,
 * mirroring the sprite, re-placing and re-saving. Each frame the grid overlay is tinted from
 * IsOnValidPosition, and enabling or disabling the item adjusts the owned count on its store card.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Experimental.U2D.Animation;

public class CityItem : MonoBehaviour
{
    [Header("Config")] public CityStoreItem CityStoreItem;
    /// <summary>
    /// Local sprite position used when not flipped; Flip and the Status setter read it, and
    /// UpdatePosReference writes it.
    /// </summary>
    public Vector3 NormalOffSet = Vector3.zero;
    public Vector3 FlippedOffSet = Vector3.zero;
    public Vector3 NormalGridOffSet = Vector3.zero;
    public Vector3 FlippedGridOffSet = Vector3.zero;
    public GameObject NormalEffect;
    public GameObject FlippedEffect;
    /// <summary>
    /// Toggled only through Flip, which mirrors the sprite and makes GridSnap.Place swap the
    /// footprint's row and column spans.
    /// </summary>
    public bool Flipped;

    [Header("Editor")] public SpriteRenderer SpriteRenderer;
    public SpriteRenderer SpriteRendererSelected;
    public SpriteRenderer Grid;
    public GridSnap GridSnap;
    /// <summary>
    /// Origin cell captured when a drag starts; EndDrag returns here on an invalid drop, and
    /// DeSelect clears it.
    /// </summary>
    public CityGridCell GridCellBeforeMoving;
    public GameObject Car;

    [Header("Runtime")] public float SpriteRendererStartY;
    public CityGrid CityGrid;
    public CityItemStatus _status;
    public CityCardBuy StoreCard;
    /// <summary>
    /// While this is set, the Status setter refuses Selected, CanDragNow is false and Select does
    /// not open the edit frame; ConstructionEffect clears it when its animation ends.
    /// </summary>
    public ConstructionEffect ConstructingEffect;

    public CityItemStatus Status
    {
        private get { return _status; }
        set
        {
            // Entering Selected is ignored while construction runs, so the previous status is
            // kept.
            if (value == CityItemStatus.Selected && ConstructingEffect)
                return;
            if (value == CityItemStatus.Moving && _status != CityItemStatus.Moving)
            {
                // Lift to 70 units above the offset for the current orientation, e.g.
                // NormalOffSet.y of 10 gives a target of 80; it only fires on the transition into
                // Moving, so repeated sets do not restart it.
                SpriteRenderer.transform.DOLocalMoveY((Flipped ? FlippedOffSet.y : NormalOffSet.y) + 70f, 0.5f)
                    .SetEase(Ease.OutSine);
                MasterAudio.PlaySound("sfx_pick");
            }

            // Leaving Moving to any status drops the sprite back onto its offset with a bounce.
            if (value != CityItemStatus.Moving && _status == CityItemStatus.Moving)
            {
                SpriteRenderer.transform.DOLocalMoveY(Flipped ? FlippedOffSet.y : NormalOffSet.y, 0.5f)
                    .SetEase(Ease.OutBounce);
                MasterAudio.PlaySound("sfx_bounce");
            }

            // Assigned last so the checks above compare against the previous status.
            _status = value;
        }
    }

    public static Color GreenColor = new Color(0, 1, 0, 0.5f);
    public static Color RedColor = new Color(1, 0, 0, 0.5f);

    private void Awake()
    {
        UpdateReferences();
        // Builds a child "SelectedGlow" sprite that copies the item sprite with the selection
        // material, scaled 2% larger and offset one unit on local z; Update toggles it and pulses
        // its alpha.
        var selectedGlow = new GameObject();
        selectedGlow.transform.SetParent(SpriteRenderer.transform);
        selectedGlow.AddComponent<SpriteRenderer>();
        SpriteRendererSelected = selectedGlow.GetComponent<SpriteRenderer>();
        SpriteRendererSelected.sprite = SpriteRenderer.sprite;
        SpriteRendererSelected.material = CityInterface.instance.SelectedMaterial;
        selectedGlow.layer =
            LayerMask.NameToLayer("CityGrid"); //Coloca em uma layer ignorada pelo grid para nao ser detectado
        selectedGlow.transform.localScale = Vector3.one * 1.02f;
        selectedGlow.transform.localPosition = new Vector3(0, 0, 1);
        selectedGlow.transform.localEulerAngles = Vector3.zero;
        selectedGlow.name = "SelectedGlow";

        // Animated character skins get a random speed and start time, so copies of the same item
        // do not move in step.
        var charSkin = GetComponentInChildren<SpriteSkin>(true);
        if (charSkin)
        {
            var ani = charSkin.gameObject.GetComponent<Animator>();
            ani.speed = Random.Range(0.5f, 1.5f);
            ani.playbackTime = Random.Range(0, 10);
        }

        // Mirroring is carried by the negative x scale set in Flip, so flipX is kept off.
        SpriteRenderer.flipX = false;
    }

    /// <summary>
    /// Finds the grid by tag only when unset; it also records the sprite's starting local Y. Flip
    /// calls this in edit mode.
    /// </summary>
    public void UpdateReferences()
    {
        //Acha o city grid
        if (!CityGrid)
            CityGrid = GameObject.FindGameObjectWithTag("CityGrid")?.GetComponent<CityGrid>();
        //Seta o gridsnap
        GridSnap = GetComponent<GridSnap>();
        SpriteRendererStartY = SpriteRenderer.transform.localPosition.y;
    }

    private void OnEnable()
    {
        // Each enabled instance adds one to its store card's owned total, and OnDisable takes it
        // back only when a card was found.
        StoreCard = CityInterface.instance.GetStoreCard(CityStoreItem.ItemName);
        StoreCard.TotalThisItem++;
    }

    private void OnDisable()
    {
        if (StoreCard)
            StoreCard.TotalThisItem--;
    }

    private void Start()
    {
        //Define o sprite padrao do city item a partir do city grid, assim ja recebe o sprite otimizado
        SpriteRenderer.sprite = CityGrid.GetSprite(CityStoreItem.Sprite.name);
    }


    /// <summary>
    /// The position is valid only when no footprint cell is a road and every occupied cell belongs
    /// to this item. An empty footprint counts as valid, and the item's own cells pass, which lets
    /// DeSelect test a placement that is already saved.
    /// </summary>
    public bool IsOnValidPosition()
    {
        foreach (var cell in GridSnap.GridCellsGrid)
        {
            if (cell.IsRoad)
                return false;
            if (!cell.IsEmpty && (cell.BoughtCityItem != this))
                return false;
        }

        return true;
    }

    void Update()
    {
        if (Application.isEditor)
            SpriteRenderer.gameObject.name = "ItemSprite" + SpriteRenderer.sprite.name;
        Grid.enabled = Status == CityItemStatus.Moving || Status == CityItemStatus.Selected;
        SpriteRendererSelected.gameObject.SetActive(Status == CityItemStatus.Selected);
        // PingPong makes the alpha rise from 0.5 to 1 over one second and fall back over the next,
        // e.g. at 0.25 s the alpha is 0.625.
        SpriteRendererSelected.color =
            new Color(1, 1, 1, Mathf.Lerp(0.5f, 1, Mathf.PingPong(Time.time, 1)));
        Grid.color = IsOnValidPosition() ? GreenColor : RedColor;
    }

    /// <summary>
    /// Runs only on the first transition into Moving. It releases the occupied cells, records the
    /// origin cell and then switches status, which starts the lift.
    /// </summary>
    public void StartDrag()
    {
        if (Status != CityItemStatus.Moving)
        {
            GridSnap.RemovePosFromGrid();
            GridCellBeforeMoving = GridSnap.GridCell;
            Status = CityItemStatus.Moving;
        }
    }

    /// <summary>
    /// On a valid drop the current footprint is saved. Otherwise the item moves back to its origin
    /// cell if one was recorded, re-snaps (recomputing GridIntPos and the footprint) and saves
    /// there; with no origin it is re-snapped and saved where it stands.
    /// </summary>
    public void EndDrag()
    {
        //Testa posicao valida para poder dropar
        if (IsOnValidPosition())
        {
            GridSnap.SavePosOnGrid();
        }
        else
        {
            if (GridCellBeforeMoving)
                transform.position = GridCellBeforeMoving.transform.position;

            GridSnap.SnapFromWorld();
            GridSnap.SavePosOnGrid();
        }

        // The status change to Selected plays the drop bounce, and the grid's dragging reference
        // is cleared.
        Status = CityItemStatus.Selected;
        CityInterface.instance.CityGrid.DraggingCityItem = null;
    }

    /// <summary>
    /// Any other selected item is deselected first, even when this item is already selected. While
    /// construction runs the setter keeps the old status, but this item still becomes the grid's
    /// selection and the click sound plays.
    /// </summary>
    internal void Select()
    {
        if (CityInterface.instance.CityGrid.SelectedCityItem != this)
            CityInterface.instance.CityGrid.SelectedCityItem?.DeSelect();

        if (Status == CityItemStatus.Selected)
            return;
        Status = CityItemStatus.Selected;
        CityInterface.instance.Animator.ResetTrigger("Show");
        MasterAudio.PlaySound("sfx-click");
        CityInterface.instance.CityGrid.SelectedCityItem = this;
        // The edit frame opens only outside store-buying mode and when no construction effect is
        // running.
        if (CityInterface.instance.CityGrid.CurrentGridOperation != GridMode.BuyingStoreItem && !ConstructingEffect)
            CityInterface.instance.frameEditItem.Show(CityStoreItem);
    }

    /// <summary>
    /// If the item is not moving and sits on an invalid footprint, it flips once; Flip re-places
    /// and saves the new orientation. The interface is restored unless the item is Buying or
    /// HideInterface is false. Setting OnBoard also triggers the drop tween if the item was Moving.
    /// </summary>
    internal void DeSelect(bool HideInterface = true)
    {
        if (Status != CityItemStatus.Moving)
        {
            if (!IsOnValidPosition())
            {
                Flip();
            }
        }

        if (Status != CityItemStatus.Buying)
        {
            if (HideInterface)
            {
                CityInterface.instance.Animator.SetBool("EditingItem", false);
                CityInterface.instance.ShowInterface();
            }
        }

        GridCellBeforeMoving = null;
        CityGrid.DraggingCityItem = null;
        CityGrid.SelectedCityItem = null;
        Status = CityItemStatus.OnBoard;
    }

    /// <summary>
    /// Only the anchor cell is marked here; SnapFromWorld realigns the item and rebuilds its
    /// footprint list. A Car instance is spawned on every call.
    /// </summary>
    internal void SavePosToGrid(CityGridCell cell)
    {
        GridSnap.GridCell = cell;
        GridSnap.SnapFromWorld();
        GridSnap.GridCell.BoughtCityItem = this;

        if (Car)
            Instantiate(Car).transform.position = transform.position;
    }

    /// <summary>
    /// Each Flip toggles Flipped, so the loop runs at most once.
    /// </summary>
    public void FlipTo(bool flip)
    {
        while (Flipped != flip)
        {
            Flip();
        }
    }

    public void Flip()
    {
        if (Application.isPlaying == false)
            UpdateReferences();
        //Remove do grid
        GridSnap.RemovePosFromGrid();
        if (Application.isPlaying == false)
            UpdateReferences();
        Flipped = !Flipped;
        // A scale of 0.7 with x negated mirrors the sprite; the overlay turns 90 degrees about z
        // to match the swapped footprint.
        SpriteRenderer.transform.localScale = Flipped ? new Vector3(-0.7f, 0.7f, 0.7f) : Vector3.one * 0.7f;
        Grid.transform.localEulerAngles = Flipped ? new Vector3(90, 0, 90) : new Vector3(90, 0, 0);
        if (NormalEffect && FlippedEffect)
        {
            NormalEffect?.gameObject.SetActive(!Flipped);
            FlippedEffect?.gameObject.SetActive(Flipped);
        }

        SpriteRenderer.transform.localPosition = Flipped ? FlippedOffSet : NormalOffSet;
        Grid.transform.localPosition = Flipped ? FlippedGridOffSet : NormalGridOffSet;
        GridSnap.Place();
        GridSnap.SavePosOnGrid();
        if (SpriteRendererSelected)
        {
            // The glow is hidden at once; Update restores its pulsing alpha on the next frame.
            SpriteRendererSelected.color = GameUtils.ChangeAlpha(SpriteRendererSelected.color, 0);
        }
    }

    /// <summary>
    /// Captures the current sprite and overlay local positions into the offsets for the active
    /// orientation only.
    /// </summary>
    public void UpdatePosReference()
    {
        if (Flipped)
        {
            FlippedOffSet = SpriteRenderer.transform.localPosition;
            FlippedGridOffSet = Grid.transform.localPosition;
        }
        else
        {
            NormalOffSet = SpriteRenderer.transform.localPosition;
            NormalGridOffSet = Grid.transform.localPosition;
        }
    }

    public void UpdateBothPosReference()
    {
        FlippedOffSet = SpriteRenderer.transform.localPosition;
        FlippedGridOffSet = Grid.transform.localPosition;
        NormalOffSet = SpriteRenderer.transform.localPosition;
        NormalGridOffSet = Grid.transform.localPosition;
    }

    public void CloneFlippedToNormalOffset()
    {
        NormalOffSet = FlippedOffSet;
        NormalGridOffSet = FlippedGridOffSet;
    }

    public void CloneNormalToFlipped()
    {
        FlippedOffSet = NormalOffSet;
        FlippedGridOffSet = NormalGridOffSet;
    }

    public bool IsSelected => Status == CityItemStatus.Selected;
    public bool IsDragging => Status == CityItemStatus.Moving;
    /// <summary>
    /// Dragging requires the item to be selected, not already dragging, linked to a store item and
    /// free of a running construction effect.
    /// </summary>
    public bool CanDragNow => !IsDragging && CityStoreItem != null && IsSelected && !ConstructingEffect;

    /// <summary>
    /// Place adds the anchor cell first (i = 1, j = 1), so index 0 is the anchor whenever it
    /// exists.
    /// </summary>
    public bool IsOnCityGridBase(CityGridCell cell)
    {
        return cell == GridSnap.GridCellsGrid[0];
    }
}
