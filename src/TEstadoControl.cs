/*
 * Records the state of one HUD element. Each setter stores the element id, its availability and
 * the fields for one element kind in Parametros. Only SetItem and SetTriBarras also pass the
 * values on to HUD_GameToUnity; the others just store them.
 */
using UnityEngine;


public class TEstadoControl {
    public IdElem.Val IdElem;
    public bool bDisponible;
    /// <summary>
    /// Holds one group of fields per element kind; each setter writes only its own group, so the
    /// other groups keep their earlier values.
    /// </summary>
    public TParamsEstadoControl Parametros;

    public void SetItem(IdElem.Val _IdElem, bool _bDisponible, bool _bIluminado, bool _bBloqueado = false, int _iSec = -1, int _iNum = -1, bool _bNumRojo = false)
    {
        // The HUD is updated before the fields are stored here, whereas SetTriBarras stores first
        // and updates the HUD last.
        HUD_GameToUnity.Instance().SetItem(_IdElem, _bDisponible, _bIluminado, _bBloqueado, _iSec, _iNum, _bNumRojo);

        IdElem = _IdElem;
        bDisponible = _bDisponible;
        Parametros.Item.bIluminado = _bIluminado;
        Parametros.Item.bBloqueado = _bBloqueado;
        Parametros.Item.iSec = _iSec;
        Parametros.Item.iNum = _iNum;
        Parametros.Item.bNumRojo = _bNumRojo;
    }

    /// <summary>
    /// Stores the face values only; nothing is sent to the HUD from this setter.
    /// </summary>
    public void SetCara(IdElem.Val _IdElem, bool _bDisponible, bool _bIluminado, bool _bVivo, int _iPorcentajeVida, IdAliado.Val _iIdAliado, int _iAspectoFacial) {
        IdElem = _IdElem;
        bDisponible = _bDisponible;
        Parametros.Cara.bIluminado = _bIluminado;
        Parametros.Cara.bVivo = _bVivo;
        Parametros.Cara.iPorcentajeVida = _iPorcentajeVida;
        Parametros.Cara.iIdAliado = _iIdAliado;
        Parametros.Cara.iAspectoFacial = _iAspectoFacial;
    }

    public void SetBalas(IdElem.Val _IdElem, bool _bDisponible, int _iNumBalas) {
        IdElem = _IdElem;
        bDisponible = _bDisponible;
        Parametros.Balas.iNumBalas = _iNumBalas;
    }

    public void SetCaraSeleccionada(IdElem.Val _IdElem, bool _bDisponible, IdElem.Val _IdElemCara) {
        IdElem = _IdElem;
        bDisponible = _bDisponible;
        Parametros.CaraSeleccionada.IdElemCaraSeleccionada = _IdElemCara;
    }

    public void SetBarra(IdElem.Val _IdElem, bool _bDisponible, int _iPorcentaje) {
        IdElem = _IdElem;
        bDisponible = _bDisponible;
        Parametros.Barra.iPorcentaje = _iPorcentaje;
    }


    /// <summary>
    /// Changes only the Item key; the element id, availability and HUD stay as they were.
    /// </summary>
    public void SetJVKey(TJVKey JVKey)
    {
        Parametros.Item.JVKey = JVKey;
    }

    /// <summary>
    /// Left-out arguments default to unavailable bars with zero percentages and weights, and those
    /// defaults are also sent to the HUD.
    /// </summary>
    public void SetTriBarras(IdElem.Val _IdElem, bool _bDisponible, bool _bGrupoPrincipalInterfazActivo, bool _bDisponibleOxigeno = false, bool _bDisponibleEsfuerzo = false, bool _bDisponibleResistencia = false, int _iPorcentajeOxigeno = 0, int _iPorcentajeEsfuerzo = 0, int _iPorcentajeResistencia = 0, int _iPesoOxigeno = 0, int _iPesoEsfuerzo = 0, int _iPesoResistencia = 0) {
        IdElem = _IdElem;
        bDisponible = _bDisponible;
        Parametros.TriBarras.bGrupoPrincipalInterfazActivo = _bGrupoPrincipalInterfazActivo;
        Parametros.TriBarras.bDisponibleOxigeno = _bDisponibleOxigeno;
        Parametros.TriBarras.bDisponibleEsfuerzo = _bDisponibleEsfuerzo;
        Parametros.TriBarras.bDisponibleResistencia = _bDisponibleResistencia;
        Parametros.TriBarras.iPorcentajeOxigeno = _iPorcentajeOxigeno;
        Parametros.TriBarras.iPorcentajeEsfuerzo = _iPorcentajeEsfuerzo;
        Parametros.TriBarras.iPorcentajeResistencia = _iPorcentajeResistencia;
        Parametros.TriBarras.iPesoOxigeno = _iPesoOxigeno;
        Parametros.TriBarras.iPesoEsfuerzo = _iPesoEsfuerzo;
        Parametros.TriBarras.iPesoResistencia = _iPesoResistencia;
        HUD_GameToUnity.Instance().SetTriBarras(_IdElem, _bDisponible, _bGrupoPrincipalInterfazActivo, _bDisponibleOxigeno, _bDisponibleEsfuerzo, _bDisponibleResistencia, _iPorcentajeOxigeno, _iPorcentajeEsfuerzo, _iPorcentajeResistencia, _iPesoOxigeno, _iPesoEsfuerzo, _iPesoResistencia);
    }

    public void SetContador(IdElem.Val _IdElem, bool _bDisponible, int _iMinutos, int _iSegundos, int _iDecimas, bool _bMuestraMins) {
        IdElem = _IdElem;
        bDisponible = _bDisponible;
        Parametros.Contador.iMinutos = _iMinutos;
        Parametros.Contador.iSegundos = _iSegundos;
        Parametros.Contador.iDecimas = _iDecimas;
        Parametros.Contador.bMuestraMins = _bMuestraMins;
    }
}
