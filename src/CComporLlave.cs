/*
 * Marks its owner as TPB_LLAVE and sets flag bit 262144 in GetFlagsCogible when attached, and
 * keeps no state of its own.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class CComporLlave : CCompor
{
    public CComporLlave()
    {
    } //CComporLLlave();

    public override Int32 Init(CMsb pMsb)
    {
        // Ends any earlier use before base.Init runs again.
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
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_LLAVE, null);
            m_pBicho.GetFlagsCogible().Set(262144u);
        }
        return (nResult);
    } //Int32	Attach();

    /// <summary>
    /// Clears only the owner reference. The type and flag set in Attach remain on the owner, and
    /// base.Detach is not called.
    /// </summary>
    public override void Detach()
    {
        m_pBicho = null;
    } //void Detach();


    public void BorraVars() { }
    public void LiberaVars() { }

    public override void RecibeMensaje(Int32 iMensaje, System.Object objParam) { }

    public override Int32 Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();

        base.Serialise(_pRW);

        return (0);
    } // Serialiser

} //CComporLlave
