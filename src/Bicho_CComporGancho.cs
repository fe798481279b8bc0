/*
 * Holds the state of a gancho for the bichos that use it. TInfoGancho records the high and low
 * ends of the climb as points, sectors and walls, plus the position and angle kept for when it is
 * picked up. It also tracks whether it hangs, on a valla or a ventana, whether it can be used or
 * serves as a trap, and how many bichos are going up, going down or stopped on it. Callers change
 * those counts with the paired Inc/Dec methods and test occupancy with HayAlguienEnElGancho. The
 * two TReposicionado classes only carry a target wall and point, or a window bicho.
 */
using System.Runtime.CompilerServices;

/// <summary>
/// Target for repositioning onto a wall: the wall itself and a point on it.
/// </summary>
public class TReposicionadoGancho
{
    public TPared pPared;

    public TVector3 v3PosEnPared;
}
public class TReposicionadoGanchoEnVentana
{
    /// <summary>
    /// Target for repositioning onto a window bicho.
    /// </summary>
    public CBicho pVentana;
}
public class TInfoGancho
{
    public float fAltura;

    public TVector3 PuntoAlto;

    public TVector3 PuntoBajo;

    public TSector pSecAlto;

    public TSector pSecBajo;

    public TPared pParedSubida;

    public TPared pParedBajada;

    public TAngulo AngUnaVezRecogido;

    public bool bEstaColgado;

    public bool bEstaColgadoAValla;

    public bool bEstaColgadoAVentana;

    public bool bEsUsable;

    /// <summary>
    /// Private, unlike the other flags, so it changes only through SetEstaSiendoUsadoComoTrampa or
    /// Serialise.
    /// </summary>
    private bool bEstaSiendoUsadoComoTrampa;

    public CBicho pVentana;

    public uint uNumSubiendo;

    public uint uNumBajando;

    public uint uNumParados;

    /// <summary>
    /// Created up front so Serialise can call into it directly; Reset swaps in a fresh instance.
    /// </summary>
    public TDescriptorPosicion DescPosGanchoUnaVezRecogido = new TDescriptorPosicion();

    public float GetAltura()
    {
        return this.fAltura;
    }

    public TVector3 GetPuntoAlto()
    {
        return this.PuntoAlto;
    }

    public TSector GetSectorAlto()
    {
        return this.pSecAlto;
    }

    public TPared GetParedSubida()
    {
        return this.pParedSubida;
    }

    public TVector3 GetPuntoBajo()
    {
        return this.PuntoBajo;
    }

    public TSector GetSectorBajo()
    {
        return this.pSecBajo;
    }

    public TPared GetParedBajada()
    {
        return this.pParedBajada;
    }

    public bool EstaColgado()
    {
        return this.bEstaColgado;
    }

    public bool EstaColgadoAValla()
    {
        return this.bEstaColgadoAValla;
    }

    public bool EstaColgadoAVentana()
    {
        return this.bEstaColgadoAVentana;
    }

    public bool PuedeSerUsado()
    {
        return this.bEsUsable;
    }

    public void SetEstaSiendoUsadoComoTrampa(bool bUsado)
    {
        this.bEstaSiendoUsadoComoTrampa = bUsado;
    }

    public bool GetEstaSiendoUsadoComoTrampa()
    {
        return this.bEstaSiendoUsadoComoTrampa;
    }

    /// <summary>
    /// Returns null unless bEstaColgadoAVentana is set, even when pVentana still references a
    /// bicho.
    /// </summary>
    public CBicho GetVentanaALaQueEstaColgado()
    {
        if (!this.bEstaColgadoAVentana)
        {
            return null;
        }
        return this.pVentana;
    }

    /// <summary>
    /// True when any of the three counters is non-zero. For example, 0 climbing, 0 descending and 1
    /// stopped gives true.
    /// </summary>
    public bool HayAlguienEnElGancho()
    {
        return this.uNumSubiendo > 0u || this.uNumBajando > 0u || this.uNumParados > 0u;
    }

    public uint GetNumBichosSubiendo()
    {
        return this.uNumSubiendo;
    }

    public uint GetNumBichosBajando()
    {
        return this.uNumBajando;
    }

    public uint GetNumBichosParados()
    {
        return this.uNumParados;
    }

    /// <summary>
    /// Field order defines the save layout, so reading and writing must keep this exact sequence.
    /// References go through savPtr and plain values through savType.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        this.fAltura = _pRW.savType(this.fAltura);
        this.PuntoAlto = _pRW.savType(this.PuntoAlto);
        this.PuntoBajo = _pRW.savType(this.PuntoBajo);
        this.pSecAlto = _pRW.savPtr(this.pSecAlto);
        this.pSecBajo = _pRW.savPtr(this.pSecBajo);
        this.pParedSubida = _pRW.savPtr(this.pParedSubida);
        this.pParedBajada = _pRW.savPtr(this.pParedBajada);
        this.DescPosGanchoUnaVezRecogido.Serialise(_pRW);
        this.AngUnaVezRecogido = _pRW.savType(this.AngUnaVezRecogido);
        this.bEstaColgado = _pRW.savType(this.bEstaColgado);
        this.bEstaColgadoAValla = _pRW.savType(this.bEstaColgadoAValla);
        this.bEstaColgadoAVentana = _pRW.savType(this.bEstaColgadoAVentana);
        this.bEsUsable = _pRW.savType(this.bEsUsable);
        this.bEstaSiendoUsadoComoTrampa = _pRW.savType(this.bEstaSiendoUsadoComoTrampa);
        this.pVentana = _pRW.savPtr(this.pVentana);
        this.uNumSubiendo = _pRW.savType(this.uNumSubiendo);
        this.uNumBajando = _pRW.savType(this.uNumBajando);
        this.uNumParados = _pRW.savType(this.uNumParados);
        return 0;
    }

    /// <summary>
    /// Clears only the sector and wall references and the pickup position descriptor. Points,
    /// height, angle, flags, pVentana and the counters keep their values.
    /// </summary>
    public void Reset()
    {
        this.pSecAlto = null;
        this.pSecBajo = null;
        this.pParedSubida = null;
        this.pParedBajada = null;
        this.DescPosGanchoUnaVezRecogido = new TDescriptorPosicion();
    }

    public void IncNumBichosSubiendo()
    {
        this.uNumSubiendo += 1u;
    }

    /// <summary>
    /// The decrement stops at zero: two Inc calls followed by three Dec calls leave the count at 0
    /// rather than wrapping to uint.MaxValue.
    /// </summary>
    public void DecNumBichosSubiendo()
    {
        if (this.uNumSubiendo > 0u)
        {
            this.uNumSubiendo -= 1u;
        }
    }

    public void IncNumBichosBajando()
    {
        this.uNumBajando += 1u;
    }

    public void DecNumBichosBajando()
    {
        if (this.uNumBajando > 0u)
        {
            this.uNumBajando -= 1u;
        }
    }

    public void IncNumBichosParados()
    {
        this.uNumParados += 1u;
    }

    public void DecNumBichosParados()
    {
        if (this.uNumParados > 0u)
        {
            this.uNumParados -= 1u;
        }
    }
}
