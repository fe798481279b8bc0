/*
 * Bundles the CBicho given at construction as initialisation parameters.
 */
using UnityEngine;

public class TParamsInitMotor
{
    // genéricos
    public CBicho pBicho;

    public TParamsInitMotor(CBicho _pBicho)
    {
        pBicho = _pBicho;
    }
}
