/*
 * Holds a smoke grenade's unit count for the inventory and displays it as count over maximum. The
 * grenade has no behaviour of its own: it ignores every message and has no Run. TInfoBombaHumo
 * carries the count, is registered as the object's type info on attach and after load, and is
 * saved with the component.
 */
using System;
using UnityEngine;
using System.Globalization;
using UnityEngine.Assertions;
using UnityEngine.Profiling;

/// <summary>
/// Exposes the unit count to the inventory through GetInventoryCount.
/// </summary>
public class TInfoBombaHumo : IInventoryItem
{
    public uint uNumeroGranadas;

    public int Serialise(ISavRW _pRW) {
        uNumeroGranadas = _pRW.savType(uNumeroGranadas);
        return Base.RET_OK;
    }

    public uint GetInventoryCount() { return uNumeroGranadas; }

};

public class CComporBombaHumo : CCompor
{
    private TInfoBombaHumo m_Info = new TInfoBombaHumo();

    public CComporBombaHumo() { }
    /// <summary>
    /// Clears the state before reading NUMUNIDADES, which defaults to 1. PostInit then adjusts the
    /// value.
    /// </summary>
    public override int Init(CMsb pMsb) {
        End();
        BorraVars();
        m_Info.uNumeroGranadas = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
        return base.Init(pMsb);
    }
    /// <summary>
    /// Caps the count at the smoke-bomb fusion maximum and raises 0 to 1. For example, with a
    /// maximum of 4, a value of 9 becomes 4.
    /// </summary>
    public override void PostInit() {
        if (m_Info.uNumeroGranadas > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOMBA_HUMO)) {
            m_Info.uNumeroGranadas = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOMBA_HUMO);
        }
        if (m_Info.uNumeroGranadas <= 0) {
            m_Info.uNumeroGranadas = 1;
        }
    }
    public override void End() {
        if (IsOk()) {
            LiberaVars();
            base.End();
        }
    }

    #region "Run, Render, mensajes"
    public override void RecibeMensaje(int iMensaje, System.Object objParam) { }
    #endregion

    #region "Funciones de attach, borraVars, ..."
    /// <summary>
    /// The FC_BOMBA flag lets the grenade be picked up like the other bombs.
    /// </summary>
    public override int Attach(CBicho pBicho) {
        int iResultado = base.Attach(pBicho);
        if (iResultado == Base.RET_OK) {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_BOMBA_HUMO, m_Info);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_BOMBA); // Me puedo meter en una tramp
        }
        return iResultado;
    }
    public override void Detach() {
        base.Detach();
    }
    public void BorraVars() {
        m_Info.uNumeroGranadas = 1;
    }
    public void LiberaVars() { }
    #endregion

    #region NUMERITOS DE CUADRICULA
    public bool GetDobleNumeritoEnCuadricula(ref int piNum1, ref int piNum2, ref bool pbEnRojo) {
        piNum1 = (int)m_Info.uNumeroGranadas;
        piNum2 = (int)TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOMBA_HUMO);
        pbEnRojo = false;
        return true;
    }
    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz) {
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}",
            m_Info.uNumeroGranadas, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_BOMBA_HUMO));
        
        return true;
    }
    #endregion

    #region "Serialización" 
    /// <summary>
    /// Clears the fields before reading. The type info is registered again by MiSav once the count
    /// is loaded.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            // Inicializo los valores del objeto antes de cargar nada.
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk()) {
            m_Info.Serialise(_pRW);
            this.MiSav(_pRW);
        }
        return Base.RET_OK;
    }
    private int MiSav(ISavRW pRW) {
        if (pRW.IsReading()) {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_BOMBA_HUMO, m_Info);
        }
        return Base.RET_OK;
    }
    #endregion
}
