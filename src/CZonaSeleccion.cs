using UnityEngine;
using Unity.Mathematics;
using System;

public class CZonaSeleccion
{
    /// Enumeradores y base /////
    ////////////////////////////

    // Tipos Zonas //
    public const uint ZONASELECCION_GENERICA = 0;
    public const uint ZONASELECCION_POLYSAPELO = 1;
    public const uint ZONASELECCION_BITMAP = 2;
    public const uint ZONASELECCION_POLY3D = 3;
    public const uint ZONASELECCION_LINEXTRU = 4;
    public const uint ZONASELECCION_MAMPARA = 5;
    public const uint ZONASELECCION_POLIEDRO = 6;
    public const uint ZONASELECCION_CILINDRO = 7;
    public const uint ZONASELECCION_PARED = 8;
    public const uint ZONASELECCION_VALLA = 9;
    public const uint ZONASELECCION_LINEA = 10;
    public const uint ZONASELECCION_ESCALA = 11;
    public const uint ZONASELECCION_GANCHO = 12;
    public const uint ZONASELECCION_CHARCO = 13;
    public const uint ZONASELECCION_FACHADA = 14;
    public const uint ZONASELECCION_CHARCO_RECTANGULAR = 15;
    public const uint ZONASELECCION_CIRCULAR_VERTICAL = 16;
    // Named by CBicho's silhouette switch, which draws none for them; no zone returns them yet.
    public const uint ZONASELECCION_POLYZ_ROTOVAR = 17;
    public const uint ZONASELECCION_CILINDRO_ROTOVAR = 18;

    /// Variables locales /////
    ///////////////////////////

    // Estado //
    protected bool m_bOk;

    // Radio de la sel //
    protected int m_iRadio;

    // Escenario al que pertenece //
    protected int m_iEscenario;

    // Controla si está fijado o se puede setear con el puntero del ratón //
    protected bool m_bPosFijada;

    // Posición en mundo //
    protected TVector3 m_Pos;    

    // altura del personaje
    protected float m_fAlturaBicho;

    /// Todos los construct /////
    /////////////////////////////
    public CZonaSeleccion()
    {
        m_bOk = false;
    }

    /// Init y END /////
    ////////////////////
    public virtual void End()
    {
        if (this.IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public virtual int Init(CMsb pMsb)
    {
        // End runs before BorraVars so a reinit releases the previous state first and then starts
        // from zeroed fields.
        End();
        BorraVars();

        // Valor por defecto del radio = 20 mm m //
        m_iRadio = 20;

        if (pMsb != null)
        {
            // The message value overrides the default of 20; when the key is missing the same 20
            // is kept.
            m_iRadio = pMsb.FindKeyedInt("RADIO", 20);
        }

        m_bOk = true;
        return 0;
    }

    /// GET PÚBLICO /////
    /////////////////////

    public bool IsOk()
    {
        return m_bOk;
    }

    public virtual int GetTipoZonaSeleccion()
    {
        return (int)ZONASELECCION_GENERICA;
    }

    // Dice si un punto en mapa está dentro de la zona de selección 
    public bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 PosMapaPunto)
    {
        // Calculo las pos en mapa del punto y la referencia para el contains
        TVectorI2 PosMapaSel = CalcPosMapaSel(pTrans);
        // A point m_iRadio away from the zone centre, taken along the camera turn direction and
        // lifted by the same Z offset, so its distance to the centre in map gives the radius as
        // seen on screen.
        TVector3 PosMundoYCorreccion = new TVector3(m_Pos.x + pTrans.GetCosGiro() * m_iRadio,
                                                   m_Pos.y + pTrans.GetSinGiro() * m_iRadio,
                                                   m_Pos.z + GetDespZPosSel());
        TVectorI2 PosMapaSelCorrec = new TVectorI2();

        pTrans.MundoAMapaInt(ref PosMapaSelCorrec, PosMundoYCorreccion);

        // En vez de hacerse la transformación cada vez, consideramos un radio
        // en coordenadas de mapa.
        // El radio estará en mundo entre m_iRadio (mas o_menos) y el valor que le corresponda en mapa.
        float fdistMapa = GlobalMembers.DistVector(new TVector2(PosMapaSel.x, PosMapaSel.y),
                                                 new TVector2(PosMapaSelCorrec.x, PosMapaSelCorrec.y));

        TVectorI2 PosMapaPunto_MenosPosMapaSel = new TVectorI2();
        GlobalMembers.SubVector(ref PosMapaPunto_MenosPosMapaSel, PosMapaPunto, PosMapaSel);

        // En un principio estimamos el punto como no contenido en la zona.
        bool bBoolContenido = false;

        // Cheap bounding test first: compares squared map distance against the squared map radius,
        // so no square root; only points inside this circle reach the shape test and the wall
        // occlusion check.
        if (GlobalMembers.Mod2Vector(PosMapaPunto_MenosPosMapaSel) <= fdistMapa * fdistMapa)
        {
            // lo puede contener
            bBoolContenido = ContieneAlPunto(pTrans, PosMapaPunto, PosMapaSel);

            // Occlusion is only checked after the shape test passes, since it walks every
            // occludable point against the map and costs far more.
            if (bBoolContenido)
            {
                // Solo si no está ocluido por sectores está contenido realmente. 
                bBoolContenido = !EsOcluidaPorSectores(pTrans);
            }
        }

        return bBoolContenido;
    }

    // El rectángulo se pasa en coordenadas de pantalla.
    public bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion)
    {
        TVectorI2 PosMapaSel = CalcPosMapaSel(pTrans);
        // Both the shape test and the occlusion test must pass; the shape test runs first, so
        // occlusion is skipped when the rectangle misses.
        return ContieneAlPunto(pTrans, RectSeleccion, PosMapaSel) && !EsOcluidaPorSectores(pTrans);
    }

    // El rectángulo y el poly en coordenadas de pantalla.
    public bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, CPolygon2 pPoly)
    {
        TVectorI2 PosMapaSel = CalcPosMapaSel(pTrans);
        return ContieneAlPunto(pTrans, RectSeleccion, PosMapaSel, pPoly) && !EsOcluidaPorSectores(pTrans);
    }

    public virtual bool EsPuntoParaRecogerEscala(CTransformacionMundo pTrans, TVectorI2 PosMapaPunto)
    {
        return false;
    }


    public virtual bool EsPuntoParaDescolgarGancho(CTransformacionMundo pTrans, TVectorI2 PosMapaPunto)
    {
        return false;
    }

    // Devuelve la esfera contenedora de esta zona de selección.
    // No fué necesario implementar dos métodos Virtuales para este
    // caso, donde se toma el radio original y el centro original como
    // base para caclcular el output
    public void GetEsferaContenedora(CTransformacionMundo pTrans,
                                       ref int piRadio,
                                       ref TVectorI2 pCentro)
    {
        pCentro = CalcPosMapaSel(pTrans);

        // necesitamos convertir el radio
        TVector2 V2RadioSeleccion = new TVector2();
        TVector3 TVector3 = new TVector3(m_Pos.x + pTrans.GetCosGiro() * m_iRadio,
                                                   m_Pos.y + pTrans.GetSinGiro() * m_iRadio,
                                                   m_Pos.z + GetDespZPosSel());
        pTrans.MundoAMapa(ref V2RadioSeleccion, TVector3);
        float fRadio = GlobalMembers.DistVector(V2RadioSeleccion, CalcPosMapaSelFloat(pTrans));
        piRadio = (int)fRadio;
    }

    /// GET PÚBLICO /////
    /////////////////////

    public TVector3 GetPos()
    {
        return m_Pos;
    }

    public float GetAlturaBicho()
    {
        return m_fAlturaBicho;
    }

    public bool TienePosFijada()
    {
        return m_bPosFijada;
    }

    /// SET /////
    /////////////
    public virtual void SetPos(TVector3 pos, float fAlturaBicho)
    {
        // A fixed position ignores moves, but the creature height is still updated, so the Z
        // offset keeps tracking it.
        if (!m_bPosFijada)
        {
            m_Pos = pos;
        }
        m_fAlturaBicho = fAlturaBicho;
    }

    // Solo las zonas que no tengan que ver con bicho tendrán
    // implementado este método.
    public virtual void SetAltura() { }

    public virtual void SetEscenario(int iEscenario)
    {
        m_iEscenario = iEscenario;
    }


    // Solo los poly3D implementan estos métodos  
    public virtual void SetAng(TAngulo ang) { }
    public virtual void SetProfundidad(TVector2 v2Profundidad) { }
    // Devuelve un poly con la vista en XY y la z mas pequeña // 
    public virtual void GetTrazaSilueta(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        GetTraza(pTrans, pPoly);
    }

    public virtual bool GetTraza(CTransformacionMundo pTrans,
                                  CPolygon2_Static pPoly)
    {
        TAngulo pAngulo = new TAngulo();
        float fSin;
        float fCos;
        TVector2 v2Punto = new TVector2();

        // necesitamos 20 puntos
        pPoly.Init(20);
        // Twenty samples at 18 degrees cover the full circle: 20 × 18 = 360.
        for (byte i = 0; i < 20; i++)
        {
            // 18 grados por cada punto
            pAngulo.SetGrados(18.0f * i);
            pAngulo.SinCos(out fSin, out fCos);
            TVector3 v3Punto = new TVector3(m_Pos.x + fCos * m_iRadio,
                                            m_Pos.y + fSin * m_iRadio,
                                            m_Pos.z);

            // el punto le pasamos el plano z = 0 (m_Pos.z);
            PuntoDelanteNearPlane(pTrans, v3Punto, ref v2Punto);
            pPoly.SetVertex(i, v2Punto);
        }
        return true;
    }

    public void SetPosFijada(TVector3 Pos)
    {
        m_bPosFijada = true;
        m_Pos = Pos;
    }

    // Por defecto dibujamos un circulo con radio m_iRadio
    public virtual void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        int numVertices = 20;
        float worldScale = OriginalGame.Instance().m_worldScale;
        float outlineScale = OriginalGame.Instance().m_outlineScale;

        Vector3[] pVertices = new Vector3[numVertices];
        for (int i = 0; i < numVertices; i++)
        {
            float ang = 360.0f / numVertices * i;
            float sin = math.sin(ang * Mathf.Deg2Rad);
            float cos = math.cos(ang * Mathf.Deg2Rad);
            // Unity is Y-up, so the game's Z height goes into Y and its Y into Z; the vertices are
            // relative to the zone centre.
            pVertices[i].Set(cos * m_iRadio, 0.0f, sin * m_iRadio);
            pVertices[i] *= worldScale * outlineScale;
        }

        // The centre uses the same axis swap, scaled by world scale only, while the vertices also
        // carry the outline scale.
        Vector3 posMundo = new Vector3(m_Pos.x, m_Pos.z, m_Pos.y) * worldScale;
        anOutline.Init(posMundo, pVertices, 0.75f);
    }

    public void GetListaPuntosOcluiblesPorSectores(ref TVector3[] ppTabla,
                                                        ref uint puCant,
                                                        CTransformacionMundo pTrans)
    {
        TVector3[] aTabla = null;
        uint iCant = GetCantPuntosOcluiblesPorSectores();
        puCant = iCant;

        if (iCant > 0)
        {
            aTabla = new TVector3[iCant];
            RellenaListaPuntosOcluiblesPorSectores(aTabla, pTrans);
        }

        ppTabla = aTabla;
    }

    public void GetListaPuntosOcluiblesPorSectores_ArrayStatico(TVector3[] pArrayStatico,
                                                        uint iMaxLenArrayStatico,
                                                        ref TVector3[] ppTabla,
                                                        ref uint puCant,
                                                        CTransformacionMundo pTrans)
    {
        TVector3[] aTabla = null;
        uint iCant = GetCantPuntosOcluiblesPorSectores();
        puCant = iCant;

        if (iCant > 0)
        {
            // The shared buffer is used only when it can hold every point; otherwise a fresh array
            // of the exact size is built.
            if (iCant <= iMaxLenArrayStatico)
            {
                aTabla = pArrayStatico;
            }
            else
            {
                aTabla = new TVector3[iCant];
            }

            RellenaListaPuntosOcluiblesPorSectores(aTabla, pTrans);
        }

        ppTabla = aTabla;
    }

    public bool EsOcluidaPorSectores(CTransformacionMundo pTrans)
    {
        TVector3[] aPuntos = null;
        uint iCant = 0;

        // Reuses the 1000 slot buffer owned by this instance to avoid allocating each call; if
        // more points are asked for, a new array is made instead. This shares the buffer between
        // calls on the same instance, so it is not reentrant.
        GetListaPuntosOcluiblesPorSectores_ArrayStatico(this.ArrayStatic, 1000, ref aPuntos, ref iCant, pTrans);

        // vars
        TSector pSector = null;
        TVector3 v3Interseccion = new TVector3();
        TPared pParedModelo = null;
        float fAlturaPunto = 0.0f;

        TVector2 V2Mapa = new TVector2();

        // Calculo distMin a la camara desde la pos para el punto en mapa.
        TAngulo pAngulo = new TAngulo();

        pAngulo.SetAtan2(pTrans.GetSinGiro(), pTrans.GetCosGiro());

        CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(m_iEscenario);


        // Vemos si los puntos están ocultos por sectores
        bool bEsOcultaPorSectores = true;
        for (UInt32 i = 0; i < iCant && bEsOcultaPorSectores; i++)
        {
            // vars
            pTrans.MundoAMapa(ref V2Mapa, aPuntos[i]);

            // Vemos si el punto está detrás de una pared situada a una distancia menor que la
            // de la posición a la que está el personaje.
            pMapa.CalcPosCursorMundo(V2Mapa, pTrans, ref pSector, ref v3Interseccion,
                                                        ref pParedModelo, ref fAlturaPunto);
            if (pParedModelo != null)
            {
                // When a wall is hit, the wall height at that spot replaces the intersection Z, so
                // the 60 unit margin is measured against the wall.
                v3Interseccion.z = fAlturaPunto;
            }

            // A point counts as hidden only when the surface hit under it on screen lies more than
            // 60 units above the point; the loop stops at the first visible point, so one visible
            // point makes the zone visible.
            bEsOcultaPorSectores = (v3Interseccion.z > aPuntos[i].z + 60);
            // En principio si podemos ver un punto ya consideramos que no está ocluído por sectores, 
            // pero controlamos que no sea culo por pared
        }

        // With no occludable points the zone is never treated as hidden, even though the loop flag
        // started as true.
        return (iCant <= 0) ? false : bEsOcultaPorSectores;
    }

    public bool EsPuntoOcluidoPorSectores(UInt32 i, CTransformacionMundo pTrans)
    {
        bool bEsOcultaPorSectores = true;
        CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa(m_iEscenario);

        TVector3[] aPuntos = null;
        uint iCant = 0;

        GetListaPuntosOcluiblesPorSectores_ArrayStatico(this.ArrayStatic, 1000, ref aPuntos, ref iCant, pTrans);

        // vars
        TSector pSector = null;
        TVector3 v3Interseccion = new TVector3();
        TPared pParedModelo = null;
        float fAlturaPunto = 0.0f;
        TVector2 V2Mapa = new TVector2();

        // Consideraremos que la pared está de cara al criatura si su vector normal en mapa proyectado
        // contra el vector unitario perpendicular a la dirección de la cámara en el mundo, en mapa, nos
        // resulta positivo, porque significa que la pared está de espaldas frente a la cámara.
        bool bCara = true;

        // An index out of range leaves the flag true, but the final branch clears it only when
        // there are no points at all.
        if (i < iCant)
        {
            pTrans.MundoAMapa(ref V2Mapa, aPuntos[i]);

            // Vemos si el punto está detrás de una pared situada a una distancia menor que la
            // de la posición a la que está el personaje.
            bool bOcurreIntersec = pMapa.CalcPosCursorMundo(V2Mapa, pTrans, ref pSector, ref v3Interseccion,
                                                        ref pParedModelo, ref fAlturaPunto);
            if (pParedModelo != null)
            {
                v3Interseccion.z = fAlturaPunto;
            }

            TVector2 VectorDiferenciaMapa = new TVector2(aPuntos[i].x - v3Interseccion.x,
                                                         aPuntos[i].y - v3Interseccion.y);

            TVector2 VectorMapaPerpCam = new TVector2(-pTrans.GetSinGiro(), pTrans.GetCosGiro());

            // A positive dot product with the camera perpendicular means the hit lies on the far
            // side of the wall as seen from the point, so the wall is not facing it and cannot
            // hide it.
            if (GlobalMembers.DotProdVector(VectorDiferenciaMapa, VectorMapaPerpCam) > 0.0f)
            {
                bCara = false;
            }

            float fdistMaxPared = GlobalMembers.DistVector(aPuntos[i], v3Interseccion);

            // Hidden only when the cursor ray hits, a sector was found, the wall faces the point
            // and the hit is more than 60 units from the point; a point touching the wall within
            // 60 stays visible.
            bEsOcultaPorSectores = (bOcurreIntersec && (pSector != null) && bCara) ? (fdistMaxPared > 60) : false;
            // Considero que si toca la pared está oculto por sectores.
            // (fdistMaxPared(Radio en mapa del punto) 60 es un margen por si acaso.)
        }

        if (iCant > 0)
        {
            aPuntos = null;
        }
        else
        {
            bEsOcultaPorSectores = false;
        }

        return bEsOcultaPorSectores;
    }

    public virtual int Serialise(ISavRW _pRW)
    {
        // On reading, fields are cleared first so a zone saved as not Ok loads with zeroed values
        // and not stale ones.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // si no esta OK ni siquiera lo leemos
        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            // serializamos el registro
            m_iRadio = _pRW.savType(m_iRadio);
            m_iEscenario = _pRW.savType(m_iEscenario);
            m_bPosFijada = _pRW.savType(m_bPosFijada);
            m_Pos = _pRW.savType(m_Pos);
            m_fAlturaBicho = _pRW.savType(m_fAlturaBicho);
        }
        return 0;
    }

    /// HELPERS /////
    /////////////////
    protected int Init(int iRadio)
    {
        End();
        BorraVars();

        // radio
        m_iRadio = iRadio;

        m_bOk = true;
        return 0;
    }

    protected int Init_PosFija(CMsb pMsb)
    {
        int iRes = 0;

        CMsb pMSB = pMsb.FindKey("POSFIJA");
        TVector3 V3Punto = new TVector3();
        if (pMSB != null)
        {
            // segundo punto de interés para el caso bitmap
            pMSB.FindKey("XYZ").GetVector3(ref V3Punto);
            var szEscenario = pMSB.FindKeyedStr("ESC", "");
            uint uEscenario
                = (uint)Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEscenario);

            SetPosFijada(V3Punto);
            SetEscenario((int)uEscenario);
        }

        return iRes;
    }

    protected virtual bool ContieneAlPunto(CTransformacionMundo pTrans,
                                             TVectorI2 PosMapaPunto,
                                             TVectorI2 PosMapaSel)
    {
        return true;
    }

    protected virtual bool ContieneAlPunto(CTransformacionMundo pTrans,
                                         TRect RectSeleccion,
                                         TVectorI2 PosMapaSel)
    {
        return true;
    }

    protected virtual bool ContieneAlPunto(CTransformacionMundo pTrans,
                                     TRect RectSeleccion,
                                     TVectorI2 PosMapaSel,
                                     CPolygon2 pPoly)
    {
        return true;
    }

    /// SECTORES ///
    ////////////////
    protected virtual uint GetCantPuntosOcluiblesPorSectores() { return 4; }
    protected virtual void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla,
                                                                  CTransformacionMundo pTrans)
    {
        float fSin, fCos;
        TAngulo pAngulo = new TAngulo();
        pAngulo.SetAtan2(pTrans.GetSinGiro(), pTrans.GetCosGiro());

        for (int iV = 0; iV < 4; iV++)
        {
            pAngulo.SinCos(out fSin, out fCos);
            // Four points on the circle, starting at the camera turn angle and stepping 90
            // degrees, give the sides of the zone as seen from the camera.
            pTabla[iV].x = m_Pos.x + m_iRadio * fCos;
            pTabla[iV].y = m_Pos.y + m_iRadio * fSin;
            pTabla[iV].z = m_Pos.z;

            // Vamos rotando de 90 en 90 grados para abarcar todos
            // los puntos. 
            pAngulo.SetSuma(pAngulo, TAngulo.c_90_Ang);
        }
    }

    protected virtual float GetFactorSalvarZonasSelTrasPared() { return 20; }

    // Esta función me calcula siempre donde sedebería colocar m_v3PosMapaSel para que se seleccionara
    // correctamente, es decir, si es una esfera va en el centro de la esfera y si es un polígono en el 
    // centro del polígono. Importante saber que esta función siempre te devuelve en mapa la posición
    // A PARTIR de la posición que se nos ha dado en mundo.
    protected virtual TVectorI2 CalcPosMapaSel(CTransformacionMundo pTrans)
    {
        TVectorI2 PosMapaSel = new TVectorI2();
        // The selection centre sits at half the creature height above its base position, taken
        // from GetDespZPosSel.
        TVector3 PosMundoYCorreccion = m_Pos;
        PosMundoYCorreccion.z += GetDespZPosSel();
        pTrans.MundoAMapaInt(ref PosMapaSel, PosMundoYCorreccion);

        return PosMapaSel;
    }

    protected TVector2 CalcPosMapaSelFloat(CTransformacionMundo pTrans)
    {
        TVectorI2 PosInt = CalcPosMapaSel(pTrans);
        return new TVector2(PosInt.x, PosInt.y);
    }

    protected virtual TVectorI2 CalcPosMapaSelFloor(CTransformacionMundo pTrans)
    {
        TVectorI2 PosMapaSel = new TVectorI2();
        // Floor version: uses the base position with no Z offset.
        pTrans.MundoAMapaInt(ref PosMapaSel, m_Pos);

        return PosMapaSel;
    }

    protected TVector2 CalcPosMapaSelFloatFloor(CTransformacionMundo pTrans)
    {
        TVectorI2 PosInt = CalcPosMapaSelFloor(pTrans);
        return new TVector2(PosInt.x, PosInt.y);
    }

    protected virtual float GetDespZPosSel()
    {
        return m_fAlturaBicho * 0.5f;
    }


    // La calcula en el nearPlane de paso.
    protected void PuntoDelanteNearPlane(CTransformacionMundo pTrans,
                                                TVector3 v3Punto,
                                                ref TVector2 pv2PuntoTransformao)
    {
        TVector3 v3Punto3D = TVector3.Zero;

        // z del nearPlane.
        pTrans.MundoAMapa3D(ref v3Punto3D, v3Punto);

        pv2PuntoTransformao.x = v3Punto3D.x;
        pv2PuntoTransformao.y = v3Punto3D.y;
    }

    /// BORRA VARS /////
    ////////////////////
    private void BorraVars()
    {
        m_iRadio = 0;
        m_iEscenario = 0;
        m_Pos = TVector3.Zero;
        m_bPosFijada = false;

        m_fAlturaBicho = 0.0f;
    }

    /// LIBERA VARS /////
    /////////////////////
    private void LiberaVars()
    {
    }

    private TVector3[] ArrayStatic = new TVector3[1000]; // para no andar estar reservando memoria.


    /// Funciones públicas estáticas. ///
    /////////////////////////////////////

    public static string RegistroName(CZonaSeleccion pObj)
    {
        return RegistroZonaSeleccion.GetTipoZonaSeleccion(pObj);
    }

    public static CZonaSeleccion RegistroCreate(string pszNombre)
    {
        return RegistroZonaSeleccion.CreaZonaSeleccion(pszNombre);
    }

    static public CZonaSeleccion sav_registro(ISavRW _pRW, CZonaSeleccion aThis)
    {
        // nombre
        var szName = _pRW.savStandardSerialise(aThis != null ? RegistroName(aThis) : "");

        if (_pRW.IsReading())
        {
            // si es no-vacío obtenemos el zonasel (nuevo)
            aThis = (szName.Length > 0) ? RegistroCreate(szName) : null;
        }

        // serializamos
        if (aThis != null)
        {
            aThis.Serialise(_pRW);
        }

        return aThis;
    }

    public class TVector2MasZ
    {
        public TVector2 V2;
        public float z;
    };
    // retornan la distancia entre el punto máximo del poligono y el centro.
    public static int CalcRadioEnglobaPoly(CPolygon2 pPoly)
    {
        // Starts at -1 so any vertex, even one at the origin, wins the first compare; with no
        // vertices the square root of -1 gives NaN before the cast.
        float fDistEnglobante = -1;

        for (UInt32 iV = 0; iV < pPoly.GetNVertices(); iV++)
        {
            float fDistNueva = GlobalMembers.Mod2Vector(pPoly.GetVertex(iV));

            if (fDistNueva > fDistEnglobante)
            {
                fDistEnglobante = fDistNueva;
            }
        }

        // Squared distances are compared and a single square root is taken at the end; example:
        // vertices (3,4) and (6,8) give 100, so the radius is 10.
        return (int)math.sqrt(fDistEnglobante);
    }
    // retornan la distancia entre el punto máximo del poligono y el centro, con z.
    public static int CalcRadioEnglobaPoly3D(CPolygon2 pPoly, float fAltura)
    {
        float fDistEnglobante = -1;

        for (UInt32 iV = 0; iV < pPoly.GetNVertices(); iV++)
        {
            TVector2 v2Punto = pPoly.GetVertex(iV);
            // Adds the height as a third axis, so a vertex (3,4) with height 12 gives 169 and a
            // radius of 13.
            float fDistNueva = v2Punto.x * v2Punto.x + v2Punto.y * v2Punto.y + fAltura * fAltura;

            if (fDistNueva > fDistEnglobante)
            {
                fDistEnglobante = fDistNueva;
            }
        }

        return (int)math.sqrt(fDistEnglobante);
    }

    public static CPolygon2_Static s_Poly_Temp1 = new CPolygon2_Static();
    public static CPolygon2_Static s_Poly_Temp2 = new CPolygon2_Static();
    public static CPolygon3_Static s_Poly_3_Temp = new CPolygon3_Static();
    public static CPolygon2_Static s_Poly_Contorno_Temp1 = new CPolygon2_Static();
    public static CPolygon2_Static s_Poly_Contorno_Temp2 = new CPolygon2_Static();
}
/// CLASE HIJA POLYSAPELO /////
///////////////////////////////
public class CZonaSelPolysAPelo : CZonaSeleccion
{
    int m_iCantVistas;
    CPolygon2[] m_paPoligonos;
    TVectorI2 m_PosMundo;
    bool m_bAbsoluto;

    public CZonaSelPolysAPelo() : base()
    {
    }

    /// Init y END /////
    ////////////////////
    public override int Init(CMsb pMsb)
    {
        BorraVars();
        End();

        // Varaibles auxiliares, servirán para calcular el radio a partir de
        // los polígonos.
        int iDistMinEnglobante;

        // ABSOLUTO defaults to 1, so polygons are taken as absolute map coordinates unless the
        // message says otherwise.
        if (pMsb.FindKeyedInt("ABSOLUTO", 1) == 1)
        {
            m_bAbsoluto = true;
        }
        else
        {
            m_bAbsoluto = false;
        }

        CMsb pPoligonos = pMsb.FindKey("POLIGONOS");
        m_iCantVistas = pPoligonos.GetNumIndexed();
        m_paPoligonos = Arrays.NewArray<CPolygon2>(m_iCantVistas);

        for (int i = 0; i < m_iCantVistas; i++)
        {
            pPoligonos.GetByIndex(i).GetPolygon2(ref m_paPoligonos[i]);
        }

        iDistMinEnglobante = 0;
        if (!m_bAbsoluto)
        {
            for (int i = 0; i < m_iCantVistas; i++)
            {
                int fDistEnglobante = CZonaSeleccion.CalcRadioEnglobaPoly(m_paPoligonos[i]);
                // The largest bounding radius over all views becomes the zone radius; i == 0 seeds
                // it with the first view.
                if (i == 0 || fDistEnglobante > iDistMinEnglobante)
                {
                    iDistMinEnglobante = fDistEnglobante;
                }
            }

            // La posición del poly es el 0
            GlobalMembers.SetVector(ref m_PosMundo, 0, 0);
        }

        // Este caso hay que calcular primero el centro del poly, guardarlo en la pos y corregir
        // así el radio
        if (m_bAbsoluto)
        {
            // calculamos el centro del poly
            TVector2 V2MedioPoly = new TVector2();
            int i = 0;
            for (i = 0; i < m_iCantVistas; i++)
            {
                // poner en medio del poly el punto (0, 0).
                CPolygon2 pPolyActual = m_paPoligonos[i];

                // The centroid is reset for every view, so after the loop it holds only the last
                // view's average, and that value centres every view below.
                GlobalMembers.SetVector(ref V2MedioPoly, 0f, 0f);
                for(UInt32 j=0;j<pPolyActual.GetNVertices();j++)
                {
                    GlobalMembers.AddVector(ref V2MedioPoly, V2MedioPoly, pPolyActual.GetVertex(j));
                }
                // Average of the vertices; a polygon with no vertices would divide by zero and
                // give NaN.
                V2MedioPoly.x /= (pPolyActual.GetNVertices());
                V2MedioPoly.y /= (pPolyActual.GetNVertices());
            }

            for (i = 0; i < m_iCantVistas; i++)
            {
                CPolygon2 pPolyCentrado = new CPolygon2();
                CPolygon2 pPolyActual = m_paPoligonos[i];
                pPolyCentrado.Init(pPolyActual.GetNVertices());
                for (uint j = 0; j < pPolyActual.GetNVertices(); j++)
                {
                    TVector2 v2Tmp = pPolyCentrado.GetVertex(j);
                    GlobalMembers.SubVector(ref v2Tmp, pPolyActual.GetVertex(j), V2MedioPoly);
                    pPolyCentrado.SetVertex(j, v2Tmp);
                }

                int fDistEnglobante = CZonaSeleccion.CalcRadioEnglobaPoly(pPolyCentrado);
                if (i == 0 || fDistEnglobante > iDistMinEnglobante)
                {
                    iDistMinEnglobante = fDistEnglobante;
                }
            }

            // In absolute mode the centroid, truncated to integers, is the fixed map position
            // returned by CalcPosMapaSel.
            m_PosMundo = new TVectorI2((int)V2MedioPoly.x, (int)V2MedioPoly.y);
        }

        // The base integer Init calls End and BorraVars of the base class only, so the polygons
        // loaded above are kept.
        int iRes = Init(iDistMinEnglobante);
        if (iRes != 0)
        {
            LiberaVars();
            base.End();
        }

        return iRes;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override int GetTipoZonaSeleccion()
    {
        return (int)ZONASELECCION_POLYSAPELO;
    }

    protected override bool ContieneAlPunto(CTransformacionMundo pTrans,
                                     TVectorI2 PosMapaPunto,
                                     TVectorI2 PosMapaSel)
    {
        bool bCont = false;

        // Nos valemos del poly que deberíamos tener en este instante que nos indica todos los
        // poly seleccionables, este poly está en coordenadas ya relativas a PosMapaSel.
        // Primero aplicamos la relatividad entre los dos puntos.
        if (m_bAbsoluto)
        {
            // Only view 2 is used for hit testing, so at least three views must be loaded. In
            // absolute mode the point is tested as is, with no offset.
            bCont = (m_paPoligonos[2]).IsInside(new TVector2(PosMapaPunto.x, PosMapaPunto.y));
        }
        else
        {
            TVectorI2 PosMapaPuntoRelativo = new TVectorI2();
            GlobalMembers.SubVector(ref PosMapaPuntoRelativo, PosMapaPunto, PosMapaSel);
            TVector2 v2PosMapaPuntoRelativo = new TVector2(PosMapaPuntoRelativo.x, PosMapaPuntoRelativo.y);
            bCont = (m_paPoligonos[2]).IsInside(v2PosMapaPuntoRelativo);
        }
        return bCont;
    }

    public override bool GetTraza(CTransformacionMundo pTrans,
                                    CPolygon2_Static pPoly)
    {
        // ha ido bien
        bool bBool = true;

        // nos hacemos en mapa el poly, los puntos hay que pasarlos en mapa m_v3Pos con sus
        // correcciones que indique el bicho.
        int iDimPoly = (int)(m_paPoligonos[2].GetNVertices());
        pPoly.Init((UInt32)iDimPoly);

        // posición relativa, caso absoluto la pos es la que es y caso relativo es la pos.
        TVectorI2 v2PosMapaSel = new TVectorI2();
        // In absolute mode the polygon vertices are already in map coordinates, so no offset is
        // added.
        if (m_bAbsoluto)
        {
            GlobalMembers.SetVector(ref v2PosMapaSel, 0, 0);
        }
        else
        {
            v2PosMapaSel = CalcPosMapaSel(pTrans);
        }

        // adelante!
        for (int i = 0; i < iDimPoly; i++)
        {
            TVector2 V2Punto = m_paPoligonos[2].GetVertex((uint)i);
            pPoly.SetVertex((uint)i, new TVector2(V2Punto.x + v2PosMapaSel.x,
                                                      V2Punto.y + v2PosMapaSel.y));
        }
        return bBool;
    }

    public override void SetPos(TVector3 pos, float fAlturaBicho)
    {
        // In absolute mode the zone stays where the polygons put it and ignores both the position
        // and the height.
        if (!m_bAbsoluto)
        {
            base.SetPos(pos, fAlturaBicho);
        }
    }

    /// HELPERS /////
    /////////////////
    protected override TVectorI2 CalcPosMapaSel(CTransformacionMundo pTrans)
    {
        if (m_bAbsoluto)
        {
            return m_PosMundo;
        }

        return base.CalcPosMapaSel(pTrans);
    }

    /// BORRA VARS /////
    ////////////////////
    private void BorraVars()
    {
        m_iCantVistas = 0;
        m_paPoligonos = null;
        m_PosMundo = TVectorI2.Zero;
        m_bAbsoluto = false;
    }

    /// LIBERA VARS /////
    /////////////////////
    private void LiberaVars()
    {
        m_paPoligonos = null;
    }

    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        // unimplemented
        Debug.LogError("OUTLINE NOT IMPLEMENTED");

        base.GenerateOutline(anOutline);
    }
}

/// CLASE HIJA BITMAP /////
////////////////////////////
public class CZonaSelBitmap : CZonaSeleccion
{
    private TRect m_Rect;

    public CZonaSelBitmap() : base()
    {
    }

    /// Init y END /////
    ////////////////////
    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        GlobalMembers.SetRect(ref m_Rect, 0, 0, 0, 0);
        // The rectangle starts empty, so nothing is hit until SetLimitesBitmap sets it; the radius
        // is 20 until then.
        return Init(20);
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override int GetTipoZonaSeleccion()
    {
        return (int)ZONASELECCION_BITMAP;
    }

    protected override bool ContieneAlPunto(CTransformacionMundo pTrans,
                                     TVectorI2 PosMapaPunto,
                                     TVectorI2 PosMapaSel)
    {
        // Nos valemos del rectangulo que deberíamos tener en este instante que nos indica todos los
        // poly seleccionables, este poly está en coordenadas ya relativas a PosMapaSel.
        // Primero aplicamos la relatividad entre los dos puntos.
        TVectorI2 PosMapaPuntoRelativo = new TVectorI2();
        GlobalMembers.SubVector(ref PosMapaPuntoRelativo, PosMapaPunto, PosMapaSel);
        // The rectangle is relative to the selection centre, so the point is moved into that frame
        // first.
        return GlobalMembers.RectContains(m_Rect, PosMapaPuntoRelativo.x, PosMapaPuntoRelativo.y);
    }

    public override bool GetTraza(CTransformacionMundo pTrans,
                                    CPolygon2_Static pPoly)
    {
        TVectorI2 v2PosMapaSel = CalcPosMapaSel(pTrans);
        // ha ido bien
        bool bBool = true;

        pPoly.Init(4);
        // rectángulo en mapa con coordenadas que deben corresponder con las pasadas dese fuera.
        TRect v2RectMapa = m_Rect;
        // The trace shifts the rectangle origin by the map centre; the four corners go clockwise
        // in map axes from the origin.
        v2RectMapa.x += v2PosMapaSel.x;
        v2RectMapa.y += v2PosMapaSel.y;

        // en mapa las coordenadas de los puntos.
        pPoly.SetVertex(0, new TVector2(v2RectMapa.x, v2RectMapa.y));
        pPoly.SetVertex(1, new TVector2(v2RectMapa.x + v2RectMapa.w, v2RectMapa.y));
        pPoly.SetVertex(2, new TVector2(v2RectMapa.x + v2RectMapa.w,
                                 v2RectMapa.y + v2RectMapa.h));
        pPoly.SetVertex(3, new TVector2(v2RectMapa.x,
                                  v2RectMapa.y + v2RectMapa.h));

        return bBool;
    }
    /// SET /////
    /////////////
    public void SetLimitesBitmap(TRect rect)
    {
        m_Rect.CopyFrom(rect);
        // Calculamos el radio de forma que cubra
        // todas esquinas posibles con un margen del 50%
        int radio = math.abs(rect.x);
        
        if (radio < math.abs(rect.y))
            radio = math.abs(rect.y);

        if (radio < math.abs(rect.x + rect.w))
            radio = math.abs(rect.x + rect.w);

        if (radio < math.abs(rect.y + rect.h))
            radio = math.abs(rect.y + rect.h);

        // The 1.5 factor also covers diagonals: per-axis maxima alone are below the true corner
        // distance, since for corner (a,b), 1.5·max(|a|,|b|) is at least √2·max(|a|,|b|).
        m_iRadio = (int)(radio * 1.5f);
    }

    /// BORRA VARS /////
    ////////////////////
    private void BorraVars()
    {
        GlobalMembers.SetRect(ref m_Rect, 0, 0, 0, 0);
    }

    /// LIBERA VARS /////
    /////////////////////
    private void LiberaVars()
    {
    }

    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        // unimplemented
        Debug.LogError("OUTLINE NOT IMPLEMENTED");

        base.GenerateOutline(anOutline);
    }
}
