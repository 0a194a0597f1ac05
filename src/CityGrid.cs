/*
 * Holds a Cols×Rows array of CityGridCell found among its children and filled in Awake from each
 * cell's 1-based Col/Row. Start loads the saved city, falling back to a bundled default, copies
 * each saved cell info onto its cell, refreshes the road sprites and spawns cars in proportion to
 * the number of road cells. Each frame, Update raycasts the pointer to find the hovered cell and
 * item, then turns clicks, long presses and releases into selection, drag start and drag end.
 * Right-clicks and MouseEnterCell feed road painting or removal over MultipleSelection. The
 * DraggingCityItem setter shares its cell with CameraZoom, which reports panning back through
 * swipeSpeed and DraggedOnThisMouseDown. CityGridSave snapshots every cell for saving.
 */
using System.Collections.Generic;
using System.Linq;
using GridFramework.Grids;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;


/// <summary>
/// Snapshot stored in the player's save data and read back by LoadCity through JsonUtility; Empty
/// starts true and SaveCity sets it to false.
/// </summary>
[System.Serializable]
public class CityGridSave
{
    public int City;
    public int Cols;
    public int Rows;
    public Vector3 CameraPos;
    public float Zoom;
    public bool Empty = true;

    public List<CityGridCellInfo> GridCells;

    /// <summary>
    /// Writes each cell's BuiltItem and flip into its live Info and adds that same Info object to
    /// the list, so the cells' Info objects are edited as a side effect. Every array slot must hold
    /// a cell.
    /// </summary>
    public CityGridSave(int city, int cols, int rows, CityGridCell[,] gridCells)
    {
        City = city;
        Cols = cols;
        Rows = rows;
        GridCells = new List<CityGridCellInfo>();
        // GetUpperBound returns the last valid index, which is why the loops use <=.
        int qtdCol = gridCells.GetUpperBound(0);
        int qtdRow = gridCells.GetUpperBound(1);
        for (int col = gridCells.GetLowerBound(0); col <= qtdCol; col++)
        {
            for (int row = gridCells.GetLowerBound(1); row <= qtdRow; row++)
            {
                CityGridCell cell = gridCells[col, row];
                // Only a cell for which IsOnCityGridBase returns true records the item's name and
                // flip; every other cell is saved with an empty BuiltItem.
                if (cell.BoughtCityItem && cell.BoughtCityItem.IsOnCityGridBase(cell))
                {
                    cell.Info.BuiltItem = cell.BoughtCityItem.CityStoreItem.ItemName;
                    cell.Info.BuildItemFlipped = cell.BoughtCityItem.Flipped;
                }
                else
                {
                    cell.Info.BuiltItem = "";
                }

                GridCells.Add(cell.Info);
            }
        }
    }
}
public class CityGrid : MonoBehaviour
{
    [Header("Editor")]
    public Camera CityGridCamera;
    /// <summary>
    /// Receives CTileToPointTo from the DraggingCityItem setter and is read for its pan state.
    /// </summary>
    public CameraZoom CameraZoom;
    public RectGrid RectGrid;

    public GameSpriteAtlas SpriteAtlas;
    public Sprite Even;
    public Sprite Odd;

    [Header("Config")]
    public Color ColorValid;
    public Color ColorInvalid;

    /// <summary>
    /// GridCells is 0-based while cell Info uses 1-based Col/Row, so index it with Col - 1 and Row
    /// - 1 or go through GetCell.
    /// </summary>
    [Header("Grid Cells")]
    public CityGridCell[,] GridCells;

    [Header("Runtime")]
    public GridMode CurrentGridOperation;
    public CityStoreItem CurrentCityStoreItem;


    /// <summary>
    /// The pathfinding buffer is only allocated in LoadCity, so GridArrayPathFind must not be
    /// called before then.
    /// </summary>
    [Header("Runtime Selection")]
    byte[,] _gridArrayPathFind;

    /// <summary>
    /// Cleared and recomputed from the raycast every Update; MouseEnterCell also sets it.
    /// </summary>
    public CityGridCell GridCellMouseOver;
    /// <summary>
    /// Detects a change of hovered cell, so drag visuals refresh once per cell rather than every
    /// frame.
    /// </summary>
    public CityGridCell LastGridCellMouseOver;

    public CityItem CityItemMouseOver;

    //TERRAIN SELECTION
    public bool ValidSelection;

    public CityItem SelectedCityItem;
    /// <summary>
    /// Setting this field directly skips the camera target update done by the DraggingCityItem
    /// property.
    /// </summary>
    public CityItem _draggingCityItem;

    public Vector3 DraggingViewPos;



    /// <summary>
    /// Car prefabs from which SpawnCar picks at random; the list must not be empty.
    /// </summary>
    public List<GameObject> Cars = new List<GameObject>();

    /// <summary>
    /// Sizes of the cell array and the pathfinding buffer; child cells with Col or Row above these
    /// throw in GetCells.
    /// </summary>
    public int Cols = 40;
    public int Rows = 40;
    public int CellWidth = 128;
    public int CellHeight = 128;
    
    //pra selecoes minuciosas

    public List<CityGridCell> MultipleSelection = new List<CityGridCell>();

    /// <summary>
    /// Seconds the left button has been held over a cell: 0.4 selects the item and 0.6 starts
    /// dragging it. A release, a camera pan or a drag end resets it.
    /// </summary>
    public float MouseDownTickCount;

    /// <summary>
    /// Alias of ValidSelection; CameraZoom ignores drags and swipes while it is true.
    /// </summary>
    public bool MovingItem => ValidSelection;
    /// <summary>
    /// Converts through Camera.main's viewport into CityGridCamera's world space, so it still works
    /// when the two cameras differ.
    /// </summary>
    public Vector3 CurrentMousePosition => CityGridCamera.ViewportToWorldPoint(Camera.main.ScreenToViewportPoint(Input.mousePosition));

    public Vector3 CenterPosition => CityGridCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));

    /// <summary>
    /// Filling the array in Awake guarantees it exists before any Start, including LoadCity.
    /// </summary>
    void Awake()
    {
        GetCells();
    }

    /// <summary>
    /// Stores the camera's local position and the orthographic size divided by 385, marks the save
    /// non-empty and writes it. In the editor, the JSON is also copied to the clipboard.
    /// </summary>
    public void SaveCity()
    {
        CityGridSave save = new CityGridSave(Main.main.player.SaveData.ActiveCity, Cols, Rows, GridCells);
        save.CameraPos = CityGridCamera.transform.localPosition;
        save.Zoom = CityGridCamera.GetComponent<Camera>().orthographicSize / 385;
        save.Empty = false;
        Main.main.player.SaveData.SaveCity(save);
        Main.main.Save();
        if (Application.isEditor)
        {
            GUIUtility.systemCopyBuffer = JsonUtility.ToJson(save);
        }

    }

    /// <summary>
    /// Loading waits until 2 seconds of game time have passed; if the grid starts later than that,
    /// it loads at once.
    /// </summary>
    void Start()
    {
        Debug.Log("City Grid Start!");
        if (Time.time > 2)
        {
            LoadCity();
        }
        else
        {
            Invoke(nameof(LoadCity), 2f);
        }
    }

    /// <summary>
    /// With no current save, the JSON in the "defaultCity" resource becomes the save before cells
    /// are filled, so CurrentCitySave is non-null afterwards.
    /// </summary>
    void LoadCity()
    {
        if (Main.main.player.SaveData.CurrentCitySave() == null)
        {
            TextAsset file = (TextAsset)Resources.Load("defaultCity", typeof(TextAsset));
            Main.main.player.SaveData.SaveCity(JsonUtility.FromJson<CityGridSave>(file.text));
        }
        foreach (CityGridCellInfo info in Main.main.player.SaveData.CurrentCitySave().GridCells)
        {
            // Saved Col and Row are 1-based and must lie within 1..Cols and 1..Rows.
            GridCells[info.Col - 1, info.Row - 1].Info = info;
            GridCells[info.Col - 1, info.Row - 1].Load();
        }

        UpdateRoadTracks();
        _gridArrayPathFind = new byte[Cols, Rows];

        var roadsCount = CityInterface.instance.CityGrid.GridCells.Cast<CityGridCell>().Count(cityGridCell => cityGridCell.IsRoad);

        // The float counts down by 1 while above 0, so 12 road cells give 2.4 → 1.4 → 0.4 → 3
        // cars, which is the count rounded up; with no roads, no cars spawn.
        var initalCarsCount = roadsCount * 0.2f;

        for (; initalCarsCount > 0; initalCarsCount--)
        {
            SpawnCar();
        }
    }

    public void SpawnCar()
    {
        // Picks a random prefab; the integer Random.Range excludes the upper bound, so every index
        // is valid. The car is parented to the grid while keeping its world position.
        Instantiate(Cars[Random.Range(0, Cars.Count())], transform, true);
    }

    /// <summary>
    /// Modal dialogs and a pointer over UI block everything. After that, the hover, selection, hold
    /// timer, drag end and right-click steps run in that order each frame.
    /// </summary>
    void Update()
    {
        //se estava aguardando espera, espera
        if (Dialogs.IsThereAnyVisible)
        {
            return;
        }

        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        //---------clean
        GridCellMouseOver = null;
        CityItemMouseOver = null;
        //atualiza o  mouse over
        foreach (RaycastHit raycast in Physics.RaycastAll(CityGridCamera.ScreenPointToRay(Input.mousePosition)))
        {
            // When several cells or items are hit, the last hit returned by RaycastAll wins.
            if (raycast.transform.GetComponent<CityGridCell>() != null)
            {
                GridCellMouseOver = raycast.transform.GetComponent<CityGridCell>();
            }
            if (raycast.transform.GetComponent<CityItem>() != null)
            {
                CityItemMouseOver = raycast.transform.GetComponent<CityItem>();
            }
        }
        //--------------------
        //apos atualizar o mouse over, verifica se tem que fazer o itemdraguind visual
        if (GridCellMouseOver)
        {
            // Entering a new cell while dragging restarts the drag and snaps the item to the new
            // cell.
            if (LastGridCellMouseOver != GridCellMouseOver)
            {
                LastGridCellMouseOver = GridCellMouseOver;

                if (DraggingCityItem)
                {
                    DraggingCityItem.StartDrag();
                    DraggingCityItem.GridSnap.DragObject();
                }
            }
        }

        //depois disso atualiza o selected item

        if (!EventSystem.current.IsPointerOverGameObject() && !CameraZoom.DraggedOnThisMouseDown)
        {
            //carrega a informacao do card selecinado pra transformar e selecao
            if (CurrentGridOperation == GridMode.BuyingStoreItem)
            {
                // While buying, the selected item is forced to be the dragged one every frame.
                DraggingCityItem = SelectedCityItem;
            }
            else if (CurrentGridOperation != GridMode.BuyingStoreItem && !DraggingCityItem)
            {
                //click para fazer a seleção manual de items
                if (GridCellMouseOver && Input.GetMouseButtonDown(0) && CurrentGridOperation != GridMode.BuyingStoreItem && !CityInterface.instance.CityGrid.CreatingRoadOrWater)
                {
                    if (CurrentGridOperation != GridMode.BuyingStoreItem)
                    {
                        if (!CreatingRoadOrWater)
                        {
                            if (SelectedCityItem)
                            {

                                if (!CityItemMouseOver?.GridSnap.GridCell || SelectedCityItem != CityItemMouseOver)
                                {
                                    SelectedCityItem.DeSelect(CityItemMouseOver?.CityStoreItem == null);
                                }
                            }
                        }
                    }
                    // Refreshes ValidSelection after the click.
                    UpdateSelection();

                }

                //mouse down tick comeca contar quando aperta.
                if (GridCellMouseOver && Input.GetMouseButton(0))
                {
                    // The timer is incremented further down, so this uses the time held in earlier
                    // frames; after 0.4 s without panning, the item under the pointer is selected.
                    if ( MouseDownTickCount >= 0.4f)
                    {
                        if (CameraZoom.swipeSpeed <= 0)
                        {
                            if (DraggingCityItem != CityItemMouseOver)
                            {
                                CityItemMouseOver?.Select();
                            }

                        }
                    }
                }

                // A release without panning is a tap that selects the item under the pointer.
                if (GridCellMouseOver && Input.GetMouseButtonUp(0))
                {
                    if (CameraZoom.swipeSpeed <= 0)
                    {
                            CityItemMouseOver?.Select();
                            UpdateSelection();
                    }
                }
            }
            //fique atendo
            if (GridCellMouseOver && Input.GetMouseButton(0))
            {
                // The hold timer only runs outside road and water modes. Since 0.4 < 0.6,
                // selection always happens before the drag starts.
                if (!CreatingRoadOrWater)
                {
                    MouseDownTickCount += Time.deltaTime;
                    if (!DraggingCityItem)
                    {
                        // At 0.6 s held, an item that reports CanDragNow becomes the dragged item.
                        if (MouseDownTickCount >= 0.6f)
                        {
                            if (CityItemMouseOver != null)
                            {
                                if (CityItemMouseOver.CanDragNow)
                                {
                                    DraggingCityItem = CityItemMouseOver;
                                    CityItemMouseOver.StartDrag();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The timer resets whenever the left button is not held over a cell.
                MouseDownTickCount = 0;
            }
        }

        //pausa a opercao coom o mouse drag
        if (DraggingCityItem)
        {
            // Releasing the left button ends the drag outside road and water modes; EndDrag is
            // skipped for an item without a CityStoreItem, though the timer still resets.
            if (!(Input.GetMouseButton(0)))
            {
                if (!CreatingRoadOrWater)
                {
                    if (DraggingCityItem.CityStoreItem != null)
                    {
                        DraggingCityItem.EndDrag();
                    }

                    MouseDownTickCount = 0;
                }
            }
        }

        // A right-click goes to MouseDownCell, which, without the left button held, drops the cell
        // from the selection and removes its road.
        if (GridCellMouseOver)
        {
            //operação via mouse / bloqueia quando arrasta o mouse
            if (Input.GetMouseButtonDown(1))
            {
                if (!EventSystem.current.IsPointerOverGameObject())
                    MouseDownCell(GridCellMouseOver);
            }
        }

    }

    /// <summary>
    /// Example: col 3 with CellWidth 128 gives x = 384; y is always 0.
    /// </summary>
    public Vector3 GridRealPos(int col, int row) => new Vector3(col * CellWidth, 0, row * CellHeight);

    public bool IsSelected(CityGridCell cityGridCell) => MultipleSelection.Contains(cityGridCell);
    public bool IsFocused(CityGridCell cityGridCell) => GridCellMouseOver == cityGridCell || MultipleSelection.Contains(cityGridCell);

    /// <summary>
    /// Cells holding a bought item are ignored, and nothing happens outside road, water and
    /// road-removal modes.
    /// </summary>
    public void MouseDownCell(CityGridCell cityGridCell)
    {
        if (cityGridCell.BoughtCityItem)
        {
            return;
        }
        if (!CanSelectMultiple) return;

        if (Input.GetMouseButton(0))
        {
            if (!MultipleSelection.Contains(cityGridCell))
            {
                if (cityGridCell.CanAddToSelection)
                {
                    MultipleSelection.Add(cityGridCell);
                }
            }

            // CanSelectMultiple holds here, so not creating means RemovingRoad.
            if (CreatingRoadOrWater)
            {
                BuyRoads();
            }
            else
            {
                RemoveRoads();
            }
        }
        else
        {
            if (MultipleSelection.Contains(cityGridCell))
            {
                MultipleSelection.Remove(cityGridCell);
                GridCellMouseOver.RemoveRoad();
            }
        }

    }

    /// <summary>
    /// Acts like MouseDownCell for a held left button, and also records the hovered cell unless
    /// that cell holds a bought item.
    /// </summary>
    public void MouseEnterCell(CityGridCell cityGridCell)
    {
        if (cityGridCell.BoughtCityItem)
        {
            return;
        }

        if (CanSelectMultiple)
        {
            if (Input.GetMouseButton(0))
            {
                if (!MultipleSelection.Contains(cityGridCell))
                {
                    if (cityGridCell.CanAddToSelection)
                    {
                        MultipleSelection.Add(cityGridCell);
                    }
                }

                if (CreatingRoadOrWater)
                {
                    BuyRoads();
                }
                else
                {
                    RemoveRoads();
                }
            }

        }
        GridCellMouseOver = cityGridCell;
    }

    /// <summary>
    /// Paints the whole selection, or only the hovered cell when the selection is empty.
    /// CreatingRoad passes one type code and CreatingWater the other. The selection is not cleared,
    /// so earlier cells are painted again on every call.
    /// </summary>
    void BuyRoads()
    {
        if (MultipleSelection.Count > 0)
        {
            foreach (var cell in MultipleSelection)
            {
                CityGridCellRoads.UpdateRoad(cell, true, CurrentGridOperation == GridMode.CreatingRoad ? "s" : "p");
            }
        }
        else
        {
            CityGridCellRoads.UpdateRoad(GridCellMouseOver, true, CurrentGridOperation == GridMode.CreatingRoad ? "s" : "p");
        }
        UpdateRoadTracks();
    }

    /// <summary>
    /// Removes roads from the whole selection, or from the hovered cell when it is empty, then
    /// refreshes all tracks.
    /// </summary>
    void RemoveRoads()
    {
        if (MultipleSelection.Count > 0)
        {
            foreach (var cell in MultipleSelection)
            {
                cell?.RemoveRoad();

            }
        }
        else
        {
            GridCellMouseOver?.RemoveRoad();
        }
        UpdateRoadTracks();
    }

    /// <summary>
    /// Full scan on every call, e.g. 1600 cells for 40×40. Every cell with a non-empty RoadType
    /// gets its sprite reloaded and its tracks updated with the same type code.
    /// </summary>
    public void UpdateRoadTracks()
    {

        int qtdCol = GridCells.GetUpperBound(0);
        int qtdRow = GridCells.GetUpperBound(1);
        for (int col = GridCells.GetLowerBound(0); col <= qtdCol; col++)
        {
            for (int row = GridCells.GetLowerBound(1); row <= qtdRow; row++)
            {
                var cell = GridCells[col, row];

                if (cell.Info.RoadType != "")
                {
                    cell.GridSprite.sprite = GetSprite(cell.Info.RoadSpriteName);
                    CityGridCellRoads.UpdateRoadTracks(cell, "s");
                }
            }
        }

    }

    public void UpdateSelection()
    {
        //diz pra todo mundo qual a selecao em uso
        ValidSelection = CurrentGridOperation != GridMode.Default && GridCellMouseOver != null;
    }

    /// <summary>
    /// An empty name returns null, which leaves the renderer with no sprite.
    /// </summary>
    public Sprite GetSprite(string spritename)
    {
        if (!spritename.Equals(""))
        {
            return SpriteAtlas.GetSprite(spritename);
        }
        return null;
    }

    int TotalColunas => GridCells.GetLength(0);
    int TotalLinhas => GridCells.GetLength(1);

    /// <summary>
    /// Takes a 1-based position: (1,1) maps to [0,0], while (41,1) on 40 columns returns null
    /// instead of throwing.
    /// </summary>
    public CityGridCell GetCell(int col, int row)
    {
        if (col >= 1 && col <= TotalColunas && row >= 1 && row <= TotalLinhas)
        {
            return GridCells[col - 1, row - 1];
        }
        return null;
    }

    /// <summary>
    /// Runs only once and includes inactive children. Cells with Col or Row of 0 are skipped and
    /// leave null slots, and for duplicate positions the last cell found wins.
    /// </summary>
    public void GetCells()
    {
        if (GridCells != null) return;

        GridCells = new CityGridCell[Cols, Rows];
        CityGridCell[] cells = GetComponentsInChildren<CityGridCell>(true);
        for (int cell_id = 0; cell_id < cells.Length; cell_id++)
        {

            if (cells[cell_id].Info.Col > 0)
                if (cells[cell_id].Info.Row > 0)
                    GridCells[cells[cell_id].Info.Col - 1, cells[cell_id].Info.Row - 1] = cells[cell_id];
        }
    }

    /// <summary>
    /// Reselecting the current item calls Select again without a DeSelect.
    /// </summary>
    public void SelectCityItem(CityItem cityItem)
    {
        if (SelectedCityItem)
        {
            if (SelectedCityItem != cityItem)
            {
                SelectedCityItem.DeSelect(true);
            }
        }

        SelectedCityItem = cityItem;
        cityItem.Select();
    }

    /// <summary>
    /// Appends to the list without clearing it.
    /// </summary>
    void GetFreeCityGridCells(ref List<CityGridCell> freeCTileList)
    {
        freeCTileList.AddRange(GridCells.Cast<CityGridCell>().Where(cityGridCell => cityGridCell.IsEmpty));
    }
    /// <summary>
    /// A null start cell falls back to the cell at screen center. The method scans the free cells
    /// the item FitsIn and keeps the nearest by GridPosition distance, keeping the earlier cell on
    /// ties, and returns null when none fits.
    /// </summary>
    public CityGridCell FirstCellCloserOf(CityItem cityItem, CityGridCell saindoDe)
    {
        if (saindoDe == null)
        {
            saindoDe = CityInterface.instance.CurrentCenterScreenCityGridCell();
        }

        List<CityGridCell> listaPossiveis = new List<CityGridCell>();

        CityInterface.instance.CityGrid.GetFreeCityGridCells(ref listaPossiveis);
        CityGridCell gridcell = null;

        foreach (CityGridCell C in listaPossiveis)
        {
            if (gridcell == null)
            {
              
                    if (cityItem.GridSnap.FitsIn(C))
                    {
                        gridcell = C;
                    }
              

            }
            else
            {
                if (gridcell != null)
                {
                    if (cityItem.GridSnap.FitsIn(C))
                    {
                        float distA = Vector2.Distance(saindoDe.GridPosition, C.GridPosition);
                        float distB = Vector2.Distance(saindoDe.GridPosition, gridcell.GridPosition);

                        if (distA < distB)
                        {
                            gridcell = C;
                        }
                    }
                }
            }
        }

        return gridcell;

    }

    public bool CreatingRoadOrWater => CurrentGridOperation == GridMode.CreatingRoad || CurrentGridOperation == GridMode.CreatingWater;

    /// <summary>
    /// Keeps CameraZoom's target in sync with the dragged item's cell; assigning null clears the
    /// target.
    /// </summary>
    public CityItem DraggingCityItem
    {
        get => _draggingCityItem;
        set
        {
            _draggingCityItem = value;
            CameraZoom.CTileToPointTo = value == null ? null : value.GridSnap.GridCell;
        }
    }

    /// <summary>
    /// Marks road cells 1 and all other or null cells 0. It refills and returns the one shared
    /// buffer, so each call overwrites arrays returned earlier.
    /// </summary>
    public byte[,] GridArrayPathFind(bool OnlyRoad = false)
    {
        for (int i = 0; i < Cols; i++)
        {
            for (int j = 0; j < Rows; j++)
            {
                _gridArrayPathFind[i, j] = GridCells[i, j] == null ? (byte)0 : (GridCells[i, j].IsRoad ? (byte)1 : (byte)0);
            }

        }
        return _gridArrayPathFind;
    }

    public bool CanShowSelection => CurrentGridOperation != GridMode.Default;
    /// <summary>
    /// Road painting, water painting and road removal are the modes that accept multi-cell
    /// selection.
    /// </summary>
    public bool CanSelectMultiple => CreatingRoadOrWater || CurrentGridOperation == GridMode.RemovingRoad;

}
