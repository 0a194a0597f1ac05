/*
 * Describes a candidate swap from Origem to Destino for hints. It stores the arrow direction and
 * how many tokens would match, counted when the object is built.
 */
using UnityEngine;
using System;

[Serializable]
public class ValidMoviment {
    public BoardTab Origem;
    public BoardTab Destino;
    public int QtdeMatch;
    public HintArrowDirection HintArrowDirection;

    public ValidMoviment(BoardTab _origem, BoardTab _destino, HintArrowDirection _direction) {
        Origem = _origem;
        Destino = _destino;
        HintArrowDirection = _direction;
        UpdateQtdeMatch();
    }

    public void UpdateName() {
    }

    /// <summary>
    /// QtdeMatch is cached, so call this again after the board changes.
    /// </summary>
    public void UpdateQtdeMatch() {
        QtdeMatch = Origem.CheckCombinadosComSeEstiverComOutroToken(Destino.Token);
        UpdateName();
    }
}
