/*
 * Auto-tiles road and water cells as extension methods on CityGridCell. UpdateRoad writes the new
 * type into the cell, tests which of its neighbour lists share that type, and picks a sprite
 * suffix from the first pattern that fits; it then calls UpdateRoad on the matching neighbours
 * with propagate false so the redraw reaches only one ring of cells. The match helpers compare
 * Info.RoadType strings. UpdateRoadSprite is the single writer of the GridSprite, the stored type
 * and the stored sprite name. UpdateRoadTracks swaps straight pieces for their lane variants based
 * on their side neighbours.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public static class CityGridCellRoads
{
    /// <summary>
    /// Forces all eight surrounding cells to type "s", each with propagation, so every one of them
    /// also redraws its own ring; the cell itself is left unchanged.
    /// </summary>
    public static void CheckRoadNeighbours(this CityGridCell cityGridCell)
    {
        CityGrid grid = cityGridCell.CityGrid;
        CityGridCellInfo info = cityGridCell.Info;

        CityGridCell topLeft = grid.GetCell(info.Col - 1, info.Row - 1);
        CityGridCell top = grid.GetCell(info.Col, info.Row - 1);
        CityGridCell topRight = grid.GetCell(info.Col + 1, info.Row - 1);
        CityGridCell left = grid.GetCell(info.Col - 1, info.Row);
        CityGridCell right = grid.GetCell(info.Col + 1, info.Row);
        CityGridCell bottomleft = grid.GetCell(info.Col - 1, info.Row + 1);
        CityGridCell bottom = grid.GetCell(info.Col, info.Row + 1);
        CityGridCell bottomRight = grid.GetCell(info.Col + 1, info.Row + 1);

        if (topLeft != null) topLeft.UpdateRoad(true, "s");
        if (top != null) top.UpdateRoad(true, "s");
        if (topRight != null) topRight.UpdateRoad(true, "s");
        if (left != null) left.UpdateRoad(true, "s");
        if (right != null) right.UpdateRoad(true, "s");
        if (bottomleft != null) bottomleft.UpdateRoad(true, "s");
        if (bottom != null) bottom.UpdateRoad(true, "s");
        if (bottomRight != null) bottomRight.UpdateRoad(true, "s");
    }

    /// <summary>
    /// Recursion is bounded: propagated calls always pass false, and the only nested call that uses
    /// the default true is the removal path's call on neighbours, whose own calls then pass false.
    /// </summary>
    public static void UpdateRoad(this CityGridCell cityGridCell, bool propagate = true, string roadtype = "s")
    {
        if (!cityGridCell) return;

        //salva o tipo de rua anterior
        if (cityGridCell.InfoEditing.RoadType == "NoOldValue")
        {
            cityGridCell.InfoEditing.RoadType = cityGridCell.Info.RoadType;
            cityGridCell.InfoEditing.RoadSpriteName = cityGridCell.Info.RoadSpriteName;
        }

        // The incoming type is written to Info before any matching, because every helper compares
        // neighbours against this cell's Info.RoadType; the finally block later uses this value to
        // find neighbours of a different type.
        cityGridCell.Info.RoadType = roadtype;

        //remove the current road cell neighbours updated
        if (roadtype == "")
        {
            // The cell is blanked first, so the neighbours redrawn next no longer see a matching
            // road here and drop their connection to it.
            cityGridCell.UpdateRoadSprite("", "");

            foreach (CityGridCell gridCell in cityGridCell.allNeighbords)
            {
                UpdateAfterRemoveRoad(gridCell);
            }
        }

        // There is no catch: the neighbour refresh in finally runs even if a branch throws, and
        // the exception still reaches the caller.
        try
        {
            //check if all neighbours is from the same type or nothing
            bool allNeightboardsIsTheSameExceptNothing = cityGridCell.TodosDoMesmoTipo(cityGridCell.allNeighbords);
            // Each flag is computed once, before the chain, and reused only in the first three
            // pattern tests; the later tests evaluate their own lists directly.
            bool allNeightboardsIsTheSameExceptNothingDiagonal =
                cityGridCell.TodosDoMesmoTipo(cityGridCell.allNeighbordsDiagonal);
            bool allDifDiagonalSideNothing =
                cityGridCell.NenhumDoMesmoTipo(cityGridCell.allNeighbordsDiagonal);
            bool allIsTheADiferentExceptNothingDiagonal =
                cityGridCell.TodosDoMesmoTipo(cityGridCell.allNeighbordsNoDiagonal);
            bool allSideIsDif = cityGridCell.NenhumDoMesmoTipo(cityGridCell.allNeighbordsNoDiagonal);

            // The tests run in a fixed order and the first match wins, so a cell that fits several
            // patterns takes the earliest one; reordering them changes which sprite is shown.
            if (roadtype != "")
            {
                //nothing same
                if (cityGridCell.NenhumDoMesmoTipo(cityGridCell.allNeighbords))
                {
                    // For example, a type "s" cell with no matching cell among all eight
                    // neighbours gets "s_single", and its neighbours are not redrawn from here.
                    cityGridCell.UpdateRoadSprite(roadtype, roadtype + "_single");
                }
                else
                    //all type same
                    if (allNeightboardsIsTheSameExceptNothing)
                {
                    // Reached only when all eight neighbours exist and match, and then all eight
                    // are redrawn.
                    cityGridCell.UpdateRoadSprite(roadtype, roadtype + "11");

                    if (propagate)
                    {
                        foreach (CityGridCell gridCell in cityGridCell.allNeighbords)
                        {
                            UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                        }
                    }
                }
                else
                    //all cross
                    if (allIsTheADiferentExceptNothingDiagonal && allDifDiagonalSideNothing)
                {
                    // All four sides match and no diagonal matches; only the four sides are
                    // redrawn.
                    cityGridCell.UpdateRoadSprite(roadtype, roadtype + "11");

                    if (propagate)
                    {
                        foreach (CityGridCell gridCell in cityGridCell.allNeighbordsNoDiagonal)
                        {
                            UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                        }
                    }
                }
                else
                    //all cross
                    if (allNeightboardsIsTheSameExceptNothingDiagonal && allSideIsDif)
                    {
                        // All four diagonals match and no side matches; only the diagonals are
                        // redrawn.
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "11");

                        if (propagate)
                        {
                            foreach (CityGridCell gridCell in cityGridCell.allNeighbordsDiagonal)
                            {
                                UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                            }
                        }
                    }
                    else

                        //two same left and right, top and botom diferent
                        if ((cityGridCell.TodosDoMesmoTipo(cityGridCell.leftRightNeightbords) &&
                             cityGridCell.NenhumDoMesmoTipo(cityGridCell.topbottomNeightbords)))
                    {
                        // For example, if left and right are "s" but top and bottom are not, the
                        // earlier tests all fail because a side matches but not all eight do, so
                        // the cell becomes "s01" and only left and right are redrawn.
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "01");

                        if (propagate)
                        {
                            foreach (CityGridCell gridCell in cityGridCell.leftRightNeightbords)
                            {
                                UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                            }
                        }
                    }
                    else


                        //two same top and botom, left and right diferent
                        if ((cityGridCell.NenhumDoMesmoTipo(cityGridCell.leftRightNeightbords) &&
                             cityGridCell.TodosDoMesmoTipo(cityGridCell.topbottomNeightbords)))
                    {
                        // The vertical counterpart of the "01" case: top and bottom match, left
                        // and right do not.
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "02");

                        if (propagate)
                        {
                            foreach (CityGridCell gridCell in cityGridCell.topbottomNeightbords)
                            {
                                UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                            }
                        }
                    }
                    else

                        //right and top the same
                        if ((cityGridCell.TodosDoMesmoTipo(cityGridCell.righttopNeighboards) &&
                             cityGridCell.NenhumDoMesmoTipo(cityGridCell.leftbottomNeighboards)))
                    {
                        // Corner cases "06", "03", "04" and "05" each require the two sides named
                        // in the list to match and the opposite two to not match.
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "06");

                        if (propagate)
                        {
                            foreach (CityGridCell gridCell in cityGridCell.righttopNeighboards)
                            {
                                UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                            }
                        }
                    }
                    else

                        //left and top the same
                        if ((cityGridCell.TodosDoMesmoTipo(cityGridCell.lefttopNeighboards) &&
                             cityGridCell.NenhumDoMesmoTipo(cityGridCell.rightbottomNeighboards)))
                    {
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "03");

                        if (propagate)
                        {
                            foreach (CityGridCell gridCell in cityGridCell.lefttopNeighboards)
                            {
                                UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                            }
                        }
                    }
                    else

                        //left and bottom the same
                        if ((cityGridCell.TodosDoMesmoTipo(cityGridCell.leftbottomNeighboards) &&
                             cityGridCell.NenhumDoMesmoTipo(cityGridCell.righttopNeighboards)))
                    {
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "04");

                        if (propagate)
                        {
                            foreach (CityGridCell gridCell in cityGridCell.leftbottomNeighboards)
                            {
                                UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                            }
                        }
                    }
                    else

                        //right and bottom 
                        if ((cityGridCell.TodosDoMesmoTipo(cityGridCell.rightbottomNeighboards) &&
                             cityGridCell.NenhumDoMesmoTipo(cityGridCell.lefttopNeighboards)))
                    {
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "05");

                        if (propagate)
                        {
                            foreach (CityGridCell gridCell in cityGridCell.rightbottomNeighboards)
                            {
                                UpdateRoad(gridCell, propagate: false, roadtype: roadtype);
                            }
                        }
                    }
                    else

                        //blocks of 2

                        //top left
                        if (cityGridCell.DoMesmoTipo(cityGridCell.bottomObject) &&
                            cityGridCell.NenhumDoMesmoTipo(cityGridCell.leftRightNeightbords, cityGridCell.topObject))
                    {
                        // The single-neighbour cases each require exactly one matching side:
                        // bottom only gives "12", top only "13", left only "15" and right only
                        // "14"; the matching side is then redrawn without propagation.
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "12");

                        if (propagate)
                        {
                            //update the base
                            cityGridCell.bottomObject.UpdateRoad(false, roadtype: roadtype);
                        }

                    }
                    else

                        //top right
                        if (cityGridCell.DoMesmoTipo(cityGridCell.topObject) &&
                            cityGridCell.NenhumDoMesmoTipo(cityGridCell.leftRightNeightbords, cityGridCell.bottomObject))
                    {
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "13");

                        if (propagate)
                        {
                            //update the base
                            cityGridCell.topObject.UpdateRoad(false, roadtype: roadtype);
                        }
                    }
                    else

                        //bottom left
                        if (cityGridCell.DoMesmoTipo(cityGridCell.leftObject) &&
                            cityGridCell.NenhumDoMesmoTipo(cityGridCell.topbottomNeightbords, cityGridCell.rightObject))
                    {
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "15");

                        if (propagate)
                        {
                            //update the base
                            cityGridCell.leftObject.UpdateRoad(false, roadtype: roadtype);
                        }

                    }
                    else

                        //bottom right
                        if (cityGridCell.DoMesmoTipo(cityGridCell.rightObject) &&
                            cityGridCell.NenhumDoMesmoTipo(cityGridCell.topbottomNeightbords, cityGridCell.leftObject))
                    {
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "14");

                        if (propagate)
                        {
                            //update the base
                            cityGridCell.rightObject.UpdateRoad(false, roadtype: roadtype);
                        }

                    }
                    else

                        //loops

                        //left top right bottom loop
                        if (cityGridCell.TodosDoMesmoTipo(cityGridCell.leftRightNeightbords, cityGridCell.bottomObject) &&
                            cityGridCell.DoMesmoTipo(cityGridCell.topObject) == false)
                    {
                        // For example, a T with left, right and bottom matching and top not fails
                        // every earlier test, because a third side always matches, and lands here
                        // as "08".
                        cityGridCell.UpdateRoadSprite(roadtype, roadtype + "08");

                        if (propagate)
                        {
                            //suple right and left
                            foreach (CityGridCell gridCell in cityGridCell.leftRightNeightbords)
                            {
                                gridCell.UpdateRoad(false, roadtype: roadtype);
                            }

                            //bottom
                            cityGridCell.bottomObject.UpdateRoad(false, roadtype: roadtype);
                        }
                    }
                    else
                        //left top right bottom loop
                        if (cityGridCell.TodosDoMesmoTipo(cityGridCell.leftRightNeightbords, cityGridCell.topObject) &&
                            cityGridCell.DoMesmoTipo(cityGridCell.bottomObject) == false)
                        {
                            // The T-shapes are "07" for left, right and top, "09" for top, bottom
                            // and left, and "10" for top, bottom and right; each redraws its three
                            // matching sides.
                            cityGridCell.UpdateRoadSprite(roadtype, roadtype + "07");

                            if (propagate)
                            {
                                //suple right and left
                                foreach (CityGridCell gridCell in cityGridCell.leftRightNeightbords)
                                {
                                    gridCell.UpdateRoad(false, roadtype: roadtype);
                                }

                                //top
                                cityGridCell.topObject.UpdateRoad(false, roadtype: roadtype);
                            }
                        }
                        else
                            //left top right bottom loop
                            if (cityGridCell.TodosDoMesmoTipo(cityGridCell.topbottomNeightbords, cityGridCell.leftObject) &&
                                cityGridCell.DoMesmoTipo(cityGridCell.rightObject) == false)
                            {
                                cityGridCell.UpdateRoadSprite(roadtype, roadtype + "09");

                                if (propagate)
                                {
                                    //suple top and bottom
                                    foreach (CityGridCell gridCell in cityGridCell.topbottomNeightbords)
                                    {
                                        gridCell.UpdateRoad(false, roadtype: roadtype);
                                    }

                                    //left
                                    cityGridCell.leftObject.UpdateRoad(false, roadtype: roadtype);
                                }
                            }
                            else
                                //left top right bottom loop
                                if (cityGridCell.TodosDoMesmoTipo(cityGridCell.topbottomNeightbords, cityGridCell.rightObject) &&
                                    cityGridCell.DoMesmoTipo(cityGridCell.leftObject) == false)
                                {
                                    cityGridCell.UpdateRoadSprite(roadtype, roadtype + "10");

                                    if (propagate)
                                    {
                                        //suple top and bottom
                                        foreach (CityGridCell gridCell in cityGridCell.topbottomNeightbords)
                                        {
                                            gridCell.UpdateRoad(false, roadtype: roadtype);
                                        }

                                        //right
                                        cityGridCell.rightObject.UpdateRoad(false, roadtype: roadtype);
                                    }
                                }
                                else
                                    //4 vazios, garante que n tá sozinho
                                    if (cityGridCell.NenhumDoMesmoTipo(cityGridCell.allNeighbordsNoDiagonal))
                                {
                                    // Reached when no side matches but some diagonal does, since
                                    // the first test already caught the case with no matches at
                                    // all.
                                    cityGridCell.UpdateRoadSprite(roadtype, roadtype + "_single");
                                }
                                else
                                    //acertar as que nao pegaram os 4 vizinhoz na dif, deixar o que não for tudo da cor que for
                                {
                                    // Fallback for any leftover pattern, such as four matching
                                    // sides plus some matching diagonals: the cell takes "11" and
                                    // only the neighbours of its own type are redrawn.
                                    cityGridCell.UpdateRoadSprite(roadtype, roadtype + "11");

                                    if (propagate)
                                    {
                                        foreach (CityGridCell gridCell in cityGridCell.allNeighbords)
                                        {
                                            // Null neighbours also fail DoMesmoTipo and are
                                            // skipped here.
                                            if (!cityGridCell.DoMesmoTipo(gridCell)) continue;
                                            gridCell.UpdateRoad(false, roadtype: roadtype);
                                        }
                                    }
                                }
            }
        }
        finally
        {
            //update all original road gridcell around to be original road
            if (propagate)
            {
                // Neighbours holding a different non-empty type redraw with their own type and
                // without propagation, so cells of another type beside this one update their
                // sprites too.
                foreach (CityGridCell gridCell in cityGridCell.allNeighbords)
                {
                    if (gridCell && gridCell.Info.RoadType != "" && gridCell.Info.RoadType != roadtype)
                    {
                        gridCell.UpdateRoad(false, roadtype: gridCell.Info.RoadType);
                    }
                }
            }
        }
    }

    static bool CheckNenhumDoMesmoTipo(CityGridCell pai, List<CityGridCell> verificalist, CityGridCell alsoCheck = null)
    {
        foreach (CityGridCell cityGridCell in verificalist)
        {
            // Null entries and a null cell are skipped rather than counted, so an edge cell with
            // no neighbours there still passes; an empty list returns true.
            if (cityGridCell == null || pai == null) continue;

            if (pai.DoMesmoTipo(cityGridCell))
                return false;
        }

        // The extra cell is only tested when given; when it is null the result depends on the list
        // alone.
        if (pai == null || alsoCheck == null) return true;

        return !pai.DoMesmoTipo(alsoCheck);
    }

    public static bool CheckTodosDoMesmoTipo(CityGridCell pai, List<CityGridCell> verificalist, CityGridCell alsoCheck = null)
    {
        foreach (CityGridCell cityGridCell in verificalist)
        {
            // Unlike the "none" check, a missing neighbour fails at once, so "all match" patterns
            // never fire at the grid edge; an empty list returns true.
            if (cityGridCell == null || pai == null) return false;

            if (pai.DoMesmoTipo(cityGridCell) == false) return false;
        }

        if (pai == null || alsoCheck == null) return true;
        return pai.DoMesmoTipo(alsoCheck);
    }

    static bool DoMesmoTipo(this CityGridCell tipo1, CityGridCell tipo2)
    {
        // Compares the stored type strings exactly, so two cells with "" count as the same type;
        // null cells never match.
        return tipo1 && tipo2 && tipo1.Info.RoadType.Equals(tipo2.Info.RoadType);
    }

    static bool NenhumDoMesmoTipo(this CityGridCell pai, List<CityGridCell> verificalist, CityGridCell alsoCheck = null)
    {
        return CheckNenhumDoMesmoTipo(pai, verificalist, alsoCheck);
    }

    static bool TodosDoMesmoTipo(this CityGridCell pai, List<CityGridCell> verificalist, CityGridCell alsoCheck = null)
    {
        return CheckTodosDoMesmoTipo(pai, verificalist, alsoCheck);
    }

    #region SpecificNeighbourParts

    static void UpdateAfterRemoveRoad(CityGridCell cell)
    {
        if (cell == null) return;
        // Only cells that still have a road are redrawn, with full propagation and their own type;
        // empty neighbours are left alone.
        if (cell.Info.RoadType != "")
            cell.UpdateRoad(roadtype: cell.Info.RoadType);
    }

    #endregion

    #region Look

    public static void UpdateRoadSprite(this CityGridCell cityGridCell, string roadtype, string spritename)
    {
        // Type "p" hides both the base and the road sprite; every other type shows both and loads
        // the named sprite, or clears it when the name is "".
        if (roadtype == "p")
        {
            cityGridCell.BaseSprite.gameObject.SetActive(false);
            cityGridCell.GridSprite.gameObject.SetActive(false);
        }
        else
        {
            cityGridCell.GridSprite.gameObject.SetActive(true);
            cityGridCell.BaseSprite.gameObject.SetActive(true);

            cityGridCell.GridSprite.sprite = spritename != "" ? CityInterface.instance.CityGrid.GetSprite(spritename) : null;
        }

        if (cityGridCell.WaterBase.gameObject.activeSelf)
        {
            // The base is hidden over water only while it shows the plain checker sprite, matched
            // by its asset name.
            if (cityGridCell.BaseSprite.sprite.name == "even" || cityGridCell.BaseSprite.sprite.name == "odd")
            {
                cityGridCell.BaseSprite.gameObject.SetActive(false);
            }
        }

        cityGridCell.Info.RoadType = roadtype;
        // The lane suffixes are stripped before storing, so a cell drawn as "s01_faixa02" keeps
        // "s01" as its saved name and still matches the straight-piece checks in UpdateRoadTracks.
        cityGridCell.Info.RoadSpriteName = spritename
                                                .Replace("_faixa01", "")
                                                .Replace("_faixa02", "")
                                                .Replace("_faixa03", "");
    }

    public static void UpdateRoadTracks(this CityGridCell cityGridCell, string roadType = "s")
    {

        // Only cells whose stored name is exactly "s01" or "s02" are touched; any other piece is
        // left as it is.
        if (cityGridCell.Info.RoadSpriteName == "s01")
        {
            // For a horizontal straight: "_faixa01" when the left cell has this type but is not a
            // straight and the right one is; "_faixa02" is the mirror image; "_faixa03" when both
            // sides have this type and neither is a straight. If none of these hold, the sprite is
            // unchanged.
            if (cityGridCell.leftObject && cityGridCell.leftObject.Info.RoadType == roadType && cityGridCell.leftObject.Info.RoadSpriteName != roadType + "01" && cityGridCell.rightObject && cityGridCell.rightObject.Info.RoadSpriteName == roadType + "01")
            {
                cityGridCell.UpdateRoadSprite(roadType, roadType + "01_faixa01");
            }
            else if (cityGridCell.rightObject && cityGridCell.rightObject.Info.RoadType == roadType && cityGridCell.rightObject.Info.RoadSpriteName != roadType + "01" && cityGridCell.leftObject && cityGridCell.leftObject.Info.RoadSpriteName == roadType + "01")
            {
                cityGridCell.UpdateRoadSprite(roadType, roadType + "01_faixa02");
            }
            else if (cityGridCell.leftObject && cityGridCell.leftObject.Info.RoadType == roadType && cityGridCell.leftObject.Info.RoadSpriteName != roadType + "01" && cityGridCell.rightObject && cityGridCell.rightObject.Info.RoadType == roadType && cityGridCell.rightObject.Info.RoadSpriteName != roadType + "01")
            {
                cityGridCell.UpdateRoadSprite(roadType, roadType + "01_faixa03");
            }
        }

        if (cityGridCell.Info.RoadSpriteName == "s02")
        {
            // The vertical version of the same rules, with bottom taking the place of left and top
            // the place of right.
            if (cityGridCell.bottomObject && cityGridCell.bottomObject.Info.RoadType == roadType && cityGridCell.bottomObject.Info.RoadSpriteName != roadType + "02" && cityGridCell.topObject && cityGridCell.topObject.Info.RoadSpriteName == roadType + "02")
            {
                cityGridCell.UpdateRoadSprite(roadType, roadType + "02_faixa01");
            }
            else if (cityGridCell.topObject && cityGridCell.topObject.Info.RoadType == roadType && cityGridCell.topObject.Info.RoadSpriteName != roadType + "02" && cityGridCell.bottomObject && cityGridCell.bottomObject.Info.RoadSpriteName == roadType + "02")
            {
                cityGridCell.UpdateRoadSprite(roadType, roadType + "02_faixa02");
            }
            else if (cityGridCell.topObject && cityGridCell.topObject.Info.RoadType == roadType && cityGridCell.topObject.Info.RoadSpriteName != roadType + "02" && cityGridCell.bottomObject && cityGridCell.bottomObject.Info.RoadType == roadType && cityGridCell.bottomObject.Info.RoadSpriteName != roadType + "02")
            {
                cityGridCell.UpdateRoadSprite(roadType, roadType + "02_faixa03");
            }
        }
    }

    #endregion

}
