/*
 * Sets flag bit 262144 in the owner's GetFlagsCogible on a successful Attach, with no TipoBicho
 * and no state of its own.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class CComporMapaInv : CCompor
{
    public CComporMapaInv()
    {
    } //CComporMapaInv();

    public override Int32 Init(CMsb pMsb)
    {
        End();
        return base.Init(pMsb);
    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    } //void End();

    public override Int32 Attach(CBicho pBicho)
    {
        Int32 nResult = base.Attach(pBicho);

        if (nResult == 0)
            m_pBicho.GetFlagsCogible().Set(262144u);

        return (nResult);
    } //Int32	Attach();

    /// <summary>
    /// Drops the owner reference without calling base.Detach or clearing the flag.
    /// </summary>
    public override void Detach()
    {
        m_pBicho = null;
    } //void Detach();


    public void BorraVars() { }
    public void LiberaVars() { }


    /// <summary>
    /// Stores only base data.
    /// </summary>
    public override Int32 Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        return (0);
    } // Serialiser
} //CComporMapaInv
